using System;
using System.Collections.Generic;
using System.Threading;

namespace Raldatro.Trace
{
    /// <summary>
    /// Binary serialization carries every field except the source Type, so a deserialized message
    /// keeps ClassName but has a null SourceType.
    /// </summary>
    [Serializable]
    public class TraceMessage
    {
        public TraceMessage() { }

        public TraceMessage(TraceLevel level, string category, Type sourceType, string text)
        {
            TimeStamp = DateTime.Now;
            MessageLevel = level;
            Category = category;
            SourceType = sourceType;
            ClassName = sourceType == null ? String.Empty : sourceType.FullName;
            MessageText = text;
            ThreadID = Thread.CurrentThread.ManagedThreadId;
            ThreadName = Thread.CurrentThread.Name;
        }

        public DateTime TimeStamp { get; set; }
        public TraceLevel MessageLevel { get; set; }
        public string Category { get; set; }
        public string ClassName { get; set; }
        public int ThreadID { get; set; }
        public string ThreadName { get; set; }
        public string MessageText { get; set; }

        [NonSerialized]
        private Type _sourceType;
        public Type SourceType { get { return _sourceType; } set { _sourceType = value; } }

        private static readonly string[] LevelNames = { "Off", "Error", "Warning", "Information", "Verbose" };

        public string LevelName
        {
            // The level's integer value indexes the table, so its order must follow the enum from
            // Off to Verbose. Other values print their enum name.
            get { return MessageLevel >= TraceLevel.Off && MessageLevel <= TraceLevel.Verbose ? LevelNames[(int)MessageLevel] : MessageLevel.ToString(); }
        }

        public override string ToString()
        {
            return String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3} ({4}): {5}", TimeStamp, LevelName, ThreadID, ClassName, Category, MessageText);
        }
    }

    public class TraceMessageCollection : List<TraceMessage>
    {
    }
}
