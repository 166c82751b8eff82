using System;

namespace Raldatro.DrareTro.Base.Dns
{
    /// <summary>
    /// Placeholder answer for record types that have no dedicated parser; it always reports an
    /// empty name and the UNKNOWN type.
    /// </summary>
    public class UnknownAnswer : IDnsAnswer
    {
        /// <summary>
        /// Declared without override, so this hides Object.ToString rather than replacing it; a
        /// call through an object or IDnsAnswer reference does not reach this method.
        /// </summary>
        public string ToString()
        {
            return "Unknown Answer";
        }

        /// <summary>Gets the Name of the answer</summary>
        public string Name { get { return string.Empty; } }
        /// <summary>Gets the Type of the answer</summary>
        public DnsRecordTypeEnum Type { get { return DnsRecordTypeEnum.UNKNOWN; } }
    }
}
