using System;

namespace Raldatro.Trace
{
    public class TraceSetting
    {
        public TraceSetting(string className, TraceLevel level, TraceLevel defaultLevel, string displayFilter, string description)
        {
            ClassName = className;
            Level = level;
            DefaultLevel = defaultLevel;
            // Null filter and description are stored as empty strings.
            DisplayFilter = displayFilter ?? String.Empty;
            Description = description ?? String.Empty;
        }

        public string ClassName { get; private set; }
        public TraceLevel Level { get; set; }
        public TraceLevel DefaultLevel { get; set; }
        public string DisplayFilter { get; set; }
        public string Description { get; set; }

        public TraceLevel EffectiveLevel
        {
            // UseDefault defers to DefaultLevel; any other value, Off included, overrides it.
            get { return Level == TraceLevel.UseDefault ? DefaultLevel : Level; }
        }
    }
}
