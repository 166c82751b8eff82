using System.Collections.Generic;
using System.Data;
using Raldatro.Trace;
using Xunit;

namespace Raldatro.Tests
{
    public class TraceTests
    {
        /// <summary>
        /// Records the level and text of every message written while started.
        /// </summary>
        private class CollectingListener : TraceListener
        {
            public readonly List<(TraceLevel, string)> Lines = new List<(TraceLevel, string)>();
            public CollectingListener() : base("test") { }
            public override void WriteLine(TraceMessage message) { Lines.Add((message.MessageLevel, message.MessageText)); }
        }

        [Traceable(TraceLevel.Error)]
        private class QuietClass { }

        private class NoisyClass { }

        [Fact]
        public void MessagesAtOrAboveTheGlobalLevelReachTheListener()
        {
            var listener = new CollectingListener();
            listener.Start();
            // Warning lets Error and Warning through and drops Info and Verbose.
            listener.TraceLevelSettings.SetGlobalLevel(TraceLevel.Warning);
            Assert.True(WTrace.TraceEnabled);
            // Both argument orders are used, and format arguments are applied, giving "error 1".
            WTrace.TraceError("Test", typeof(NoisyClass), "error {0}", 1);
            WTrace.TraceWarning(typeof(NoisyClass), "warning");
            WTrace.TraceInfo("info", typeof(NoisyClass));
            WTrace.TraceVerbose("Test", typeof(NoisyClass), "verbose");
            listener.Stop();
            Assert.Equal(new[] { (TraceLevel.Error, "error 1"), (TraceLevel.Warning, "warning") }, listener.Lines);
            // Once the listener is stopped, TraceEnabled reads false.
            Assert.False(WTrace.TraceEnabled);
        }

        [Fact]
        public void UseDefaultFollowsTheTraceableAttribute()
        {
            var listener = new CollectingListener();
            listener.Start();
            // With no level set, QuietClass's Traceable(Error) level applies, so the warning is
            // dropped.
            WTrace.TraceWarning("warning", typeof(QuietClass));
            WTrace.TraceError("error", typeof(QuietClass));
            listener.Stop();
            Assert.Equal(new[] { (TraceLevel.Error, "error") }, listener.Lines);
        }

        [Fact]
        public void ClassLevelFromDataSetOverridesTheGlobalLevel()
        {
            var listener = new CollectingListener();
            listener.Start();
            listener.TraceLevelSettings.SetGlobalLevel(TraceLevel.Off);
            DataSet levels = TraceSettings.CreateLevelsDataSet();
            // Rows key a class by its full type name and give the level as an int.
            levels.Tables[0].Rows.Add(typeof(NoisyClass).FullName, (int)TraceLevel.Verbose);
            listener.TraceLevelSettings.SetMultipleTraceLevels(levels);
            WTrace.TraceVerbose("noisy", typeof(NoisyClass));
            // QuietClass has no row, and the explicit global Off wins over its attribute, so this
            // error is dropped.
            WTrace.TraceError("quiet", typeof(QuietClass));
            listener.Stop();
            Assert.Equal(new[] { (TraceLevel.Verbose, "noisy") }, listener.Lines);
        }
    }
}
