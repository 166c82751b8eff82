using System;
using ICSharpCode.SharpZipLib.Core;

namespace Raldatro.ICSharpCode.SharpZipLib.Core {
    /// <summary>
    /// Delegate invoked when a file failure occurs.
    /// </summary>
    public delegate void FileFailureDelegate(object sender, ScanFailureEventArgs e);
}
