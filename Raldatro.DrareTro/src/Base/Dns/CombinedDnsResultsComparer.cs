using System.Collections;
using System.Runtime.CompilerServices;

namespace Raldatro.DrareTro.Base.Dns
{
    /// <summary>
    /// Used to sort the SRV records in priority and weight order.
    /// </summary>
    public sealed class CombinedDnsResultsComparer : IComparer
    {
        /// <summary>
        /// SRV ascending ordering compare berween left and right objects.Sorting is done using ascending 
        /// order of priority and weight of the SRV records.
        /// </summary>
        /// <param name="x">The left combined results.</param>
        /// <param name="y">The right combined results.</param>
        /// <returns>Negative integer if left less than right.
        /// 0 (zero) if left = right
        /// Positive integer if left greater than right</returns>
        public int Compare(object x, object y)
        {
            // The casts throw if either object is not a CombinedDnsResult.
            CombinedDnsResult xc = (CombinedDnsResult)x;
            CombinedDnsResult yc = (CombinedDnsResult)y;

            // Results without an SRV record sort ahead of all results that have one.
            if(xc.SRVRecord == null && yc.SRVRecord == null)
                return 0;

            if(xc.SRVRecord == null && yc.SRVRecord != null)
                return -1;

            if(xc.SRVRecord != null && yc.SRVRecord == null)
                return 1;

            Comparer comp = new Comparer(System.Globalization.CultureInfo.CurrentCulture);
            int diff = comp.Compare(xc.SRVRecord.Priority, yc.SRVRecord.Priority);
            // Lower priority sorts first, and weight breaks ties in ascending order. For example,
            // priority 10 weight 5 sorts before 10/20, which sorts before 20/0.
            return (diff == 0) ? comp.Compare(xc.SRVRecord.Weight, yc.SRVRecord.Weight) : diff;
        }
    }
}
