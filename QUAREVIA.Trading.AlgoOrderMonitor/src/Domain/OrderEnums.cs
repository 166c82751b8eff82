/*
 * Declares the sorting direction forwarded to the cell comparison manager and the order status
 * values, with All set to int.MaxValue.
 */
namespace QUAREVIA.Trading.AlgoOrderMonitor.Domain
{
    public enum SortingDirection
    {
        Undefined = 0,
        Ascending = 1,
        Descending = 2,
    }

    public enum OrderStatus
    {
        Working = 0,
        Filled = 1,
        Cancelled = 2,
        Exceptions = 4,
        Parked = 8,
        All = int.MaxValue
    }
}
