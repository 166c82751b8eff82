/*
 * Holds the settings used to negotiate and run a bytestream: the profile name plus stream methods
 * ranked by priority. For file transfers it also holds the file's name, path, size, date, hash,
 * byte range and block size. FileTransferOptions starts with in-band bytestreams at priority 1 and
 * fills the file metadata from disk whenever an existing path or name is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    public class StreamInitiationOptions
    {
        /// <summary>
        /// Keyed by priority, so StreamMethods lists methods in ascending priority number; adding a
        /// second method with a priority already used throws ArgumentException.
        /// </summary>
        private SortedList<int, string> _methods =
            new SortedList<int, string>();
        protected StreamInitiationOptions(string profile)
        {
            Profile = profile;
        }

        public void AddMethod(int priority, string method)
        {
            _methods.Add(priority, method);
        }

        public string Profile { get; protected set; }
        /// <summary>
        /// Builds a new array on every read, so callers cannot change the stored list through it.
        /// </summary>
        public string[] StreamMethods
        {
            get { return _methods.Values.ToArray(); }
        }
    }

    public class FileTransferOptions : StreamInitiationOptions
    {
        public FileTransferOptions() : base("http://jabber.org/protocol/si/profile/file-transfer")
        {
            //if no stream methods have been specified
            if (StreamMethods.Length == 0)
                AddMethod(1, "http://jabber.org/protocol/ibb");

            FileLastModifiedUtc = DateTime.MinValue;
            RangeOffset = 0;
            // An offset of 0 and a length of -1 mean no range was requested; FileTransferProfile
            // sends range values only when either is positive.
            RangeLength = -1;
            MaxBlocksize = 0x1000; //4k
        }

        public FileTransferOptions(string filepath) : this()
        {
            Description = string.Empty;
            PopulateFileInfo(filepath);
        }

        public FileTransferOptions(string[] streammethods) : this() 
        {
            foreach (string s in streammethods)
            {
                // Priorities continue after the default in-band entry: for methods a and b the
                // list becomes ibb at 1, a at 2 and b at 3.
                AddMethod(StreamMethods.Length + 1, s);
            }
        }

        public FileTransferOptions(string filepath, string description)
            : this(filepath)
        {
            // The description is kept only when the file was found, since FileName stays null
            // otherwise.
            if (!String.IsNullOrEmpty(this.FileName))
                this.Description = description;
            
        }

        public FileTransferOptions(string[] streammethods, string filepath)
            : this(streammethods)
        {
            Description = string.Empty;
            PopulateFileInfo(filepath);
        }

        public FileTransferOptions(string[] streammethods, string filepath, string description)
            : this(streammethods, filepath)
        {
            if (!String.IsNullOrEmpty(this.FileName))
                this.Description = description;
        }

        /// <summary>
        /// File.Exists returns false for missing, null or invalid paths rather than throwing. On
        /// success the backing fields are written directly, so the FileName and FilePath setters
        /// are not re-entered.
        /// </summary>
        private bool PopulateFileInfo(string path)
        {
            bool result = File.Exists(path);
            if (result)
            {
                _fileName = Path.GetFileName(path);
                _filePath = path;
                FileInfo info = new FileInfo(path);
                FileSize = info.Length;
                FileLastModifiedUtc = info.LastWriteTimeUtc;
            }
            return result;
        }

        public string Description { get; set; }
        public string FileHash { get; set; }
        public DateTime FileLastModifiedUtc { get; set; }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (!PopulateFileInfo(value))
                    _fileName = Path.GetFileName(value);
            }
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (!PopulateFileInfo(value))
                    _filePath = value;
            }
        }

        public long FileSize { get; set; }
        public int MaxBlocksize { get; set; }
        public long RangeLength { get; set; }
        public long RangeOffset { get; set; }
    }
}
