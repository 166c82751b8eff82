using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using QUAREVIA.CustomerExperience.Common.Metadata;
using QUAREVIA.CustomerExperience.Common.Upload;
using Xunit;

namespace Quarevia.Tests
{
    public class FileTransmitterTests
    {
        [Fact]
        public void StorageModeCopiesTheFileIntoTheStorageFolderWithProgress()
        {
            // A fresh folder per run, so a copy left by an earlier run cannot satisfy the content
            // check.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            string source = Path.Combine(root, "artifact.zip");
            var content = new byte[200000];
            new Random(1).NextBytes(content);
            File.WriteAllBytes(source, content);
            // The Uri points at port 1 on loopback, where nothing is expected to listen, so
            // success has to come through the storage folder.
            var configuration = new AgentFtsConfiguration(BinaryDataUploadMode.Storage, 0, Path.Combine(root, "storage"), TimeSpan.FromDays(1));

            var done = new ManualResetEvent(false);
            RunWorkerCompletedEventArgs completed = null;
            var full = new ManualResetEvent(false);
            using (var transmitter = new FileTransmitter(configuration, new Uri("http://127.0.0.1:1/")))
            {
                transmitter.TransmissionProgressChanged += (s, e) => { if (e.ProgressPercentage == 100) full.Set(); };
                transmitter.TransmissionCompleted += (s, e) => { completed = e; done.Set(); };
                transmitter.TransmitAsync(source);
                Assert.True(done.WaitOne(10000));
                // Completion and the 100 percent report may arrive in either order, so each is
                // waited on separately.
                Assert.True(full.WaitOne(10000));
            }

            Assert.Null(completed.Error);
            Assert.False(completed.Cancelled);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(root, "storage", "artifact.zip")));
        }
    }
}
