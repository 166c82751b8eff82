namespace Raldatro.CommandLine
{
    /// <summary>
    ///  This enum type is returned by the error method of CommandLineProcessor indicating
    ///  how to execute if at all after the error message.
    /// </summary>
    public enum WhatToDoNext
    {
        /// <summary>
        ///  Execute assuming any clean up actions have been taken. Thus the end user will
        ///  never be aware anything amiss happened.
        /// </summary>
        GoAhead = 1,

        /// <summary>
        ///  Don't execute, terminate as quickly as possible. The end-user will presumably
        ///  see your error message and will be able to fix the problem and re-run.
        /// </summary>
        AbandonProgram = 0
    }
}
