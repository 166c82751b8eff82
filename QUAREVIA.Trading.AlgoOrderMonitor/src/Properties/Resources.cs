namespace QUAREVIA.Trading.AlgoOrderMonitor
{
    internal static class Resources
    {
        public const string Offline = "Offline";
        public const string TitleWorkingNote = "(Working...)";
        public const string AllAccounts = "All Accounts";
        /// <summary>
        /// A composite format string with one argument: 3 gives "3 Accounts".
        /// </summary>
        public const string SelectedAccountsTemplate = "{0} Accounts";
    }
}
