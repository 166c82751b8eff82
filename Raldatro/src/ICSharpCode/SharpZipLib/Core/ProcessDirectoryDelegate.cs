using System;
using ICSharpCode.SharpZipLib.Core;

namespace Raldatro.ICSharpCode.SharpZipLib.Core {
    /// <summary>
    /// Delegate invoked when a directory is processed.
    /// </summary>
    public delegate void ProcessDirectoryDelegate(object Sender, DirectoryEventArgs e);
}
