using System;

namespace Raldatro.Trace
{
    /// <summary>
    /// Inherited lets subclasses pick up the level. When several attributes apply, WTrace uses only
    /// the first one returned.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = true)]
    public class TraceableAttribute : Attribute
    {
        /// <summary>
        /// With no arguments a class traces at Warning, the same default WTrace uses for classes
        /// without the attribute.
        /// </summary>
        public TraceableAttribute() : this(TraceLevel.Warning) { }

        public TraceableAttribute(TraceLevel defaultLevel) : this(defaultLevel, String.Empty, String.Empty) { }

        public TraceableAttribute(TraceLevel defaultLevel, string displayFilter, string description)
        {
            DefaultLevel = defaultLevel;
            DisplayFilter = displayFilter;
            Description = description;
        }

        public TraceLevel DefaultLevel { get; private set; }

        public string DisplayFilter { get; private set; }

        public string Description { get; private set; }
    }

    public static class TraceLogCategory
    {
        public const string Admin = "admin";
    }

    public delegate void FoundTraceableClassEventHandler(Type t, TraceLevel defaultLevel);
}
