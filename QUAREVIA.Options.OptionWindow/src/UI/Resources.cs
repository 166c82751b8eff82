namespace QUAREVIA.Options.OptionWindow.UI
{
    internal static class Resources
    {
        /// <summary>
        /// User-facing text for the confirmation dialog shown when saving columns as the default.
        /// </summary>
        internal const string DialogMessageSaveColumnsAsDefault = "Save the current columns as the default layout for new option windows?";
        internal const string DialogTitleSaveColumnsAsDefault = "Save Columns as Default";
    }
}
