namespace Raldatro.ICSharpCode.SharpZipLib.Core {
    /// <summary>
    /// WIndows scanning filters can be based on Filenames, last write time or size.
    /// </summary>
    public interface IScanFilter {
        /// <summary>
        /// Test a name to determine if it matches the filter criteria
        /// </summary>
        /// <param name="name">The name to test</param>
        /// <returns>true if a match is found; false otherwise</returns>
        bool IsMatch(string name);
    }
}
