namespace Raldatro.DrareTro.Administration.Users
{
    /// <summary>
    /// Describes the selection status of items in a view
    /// </summary>
    public enum SelectionStatusEnum
    {
        /// <summary>
        /// One or more items were selected
        /// </summary>
        ItemsSelected,
        /// <summary>
        /// No item was selected
        /// </summary>
        NoItemsSelected
    }
}
