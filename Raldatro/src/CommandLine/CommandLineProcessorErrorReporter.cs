using System;

namespace Raldatro.CommandLine {
    /// <summary>
    ///  Delegate type for error reporting.<p>
    ///  
    /// An error reporter has the following signature:<br>
    ///  <code>
    ///   void ReportError(int num , String message)
    ///  </code>
    ///  The reporter is passed an integer code which indicates the type of error and a
    ///  message to report to the end user, possibly an initial line for the message
    ///  in the case of multi-line messages. Error codes are given the the various error
    ///  methods of OptionProcessor.
    /// </summary>
    public delegate void ErrorReporter(int num, String msg);
}
