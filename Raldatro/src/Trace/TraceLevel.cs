namespace Raldatro.Trace
{
    public enum TraceLevel
    {
        /// <summary>
        /// UseDefault sits below Off, so a comparison with &gt; treats it as less than every real
        /// level.
        /// </summary>
        UseDefault = -1,
        Off = 0,
        Error = 1,
        Warning = 2,
        Information = 3,
        Verbose = 4,

        /// <summary>
        /// The aliases share numeric values, so ToString on a value may return any alias.
        /// Enum.Parse accepts each spelling, and matching is case-sensitive.
        /// </summary>
        Default = UseDefault,
        None = Off, False = Off, Blocked = Off,
        ERROR = Error, Errors = Error, ErrorsOnly = Error, Critical = Error, Exception = Error, Minimum = Error,
        Low = Warning,
        Info = Information, INFO = Information, info = Information, INFORMATION = Information,
        Informational = Information, Normal = Information, Medium = Information, Std = Information,
        Basic = Information, Status = Information, General = Information, Message = Information,
        Config = Information, Resource = Information, Admin = Information, Monitor = Information,
        Api = Information, API = Information,
        VERBOSE = Verbose, verbose = Verbose, Debug = Verbose, debug = Verbose, DEBUG = Verbose,
        High = Verbose, All = Verbose, ALL = Verbose, AllInformation = Verbose, Full = Verbose,
        Max = Verbose, Finest = Verbose, Detail = Verbose, Extended = Verbose, Advanced = Verbose,
        Developer = Verbose, Development2 = Verbose, DataDebug = Verbose, HighDebug = Verbose,
        Entry = Verbose, Method = Verbose, PublicMethod = Verbose, MethodAndPerformance = Verbose,
        Flow = Verbose, APPLICATION_DETAIL = Verbose, Forensic = Verbose, Blurt = Verbose,
        Escort = Verbose, L7 = Verbose
    }
}
