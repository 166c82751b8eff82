using System;
using ICSharpCode.SharpZipLib.Core;

namespace Raldatro.ICSharpCode.SharpZipLib.Core {
    /// <summary>
    /// Delegate invoked when a file is being processed.
    /// </summary>
    public delegate void ProcessFileDelegate(object sender, ScanEventArgs e);
}
