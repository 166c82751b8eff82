namespace Raldatro.DrareTro.Server.UserDirectory
{
    /// <summary>
    /// The policy names used by the user directory.
    /// </summary>
    public class UserDirectoryPolicies
    {
        /// <summary>
        /// Passed to CanUserPerformPolicy; changing the text will change which stored policy is
        /// checked.
        /// </summary>
        public const string Directory_Searching = "directory_searching";
    }
}
