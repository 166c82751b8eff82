using System;
using Raldatro.ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Tar;

namespace Raldatro.ICSharpCode.SharpZipLib.Tar {
    /// <summary>
    /// Delegate for handling progress messages during extraction/creation of an archive.
    /// </summary>
    public delegate void ProgressMessageHandler(TarArchive archive, TarEntry entry, string message);
}
