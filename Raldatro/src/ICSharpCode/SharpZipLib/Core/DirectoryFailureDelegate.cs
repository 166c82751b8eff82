using System;
using ICSharpCode.SharpZipLib.Core;

namespace Raldatro.ICSharpCode.SharpZipLib.Core {
    /// <summary>
    /// Delegate invoked when a directory failure occurs.
    /// </summary>
    public delegate void DirectoryFailureDelegate(object sender, ScanFailureEventArgs e);
}
