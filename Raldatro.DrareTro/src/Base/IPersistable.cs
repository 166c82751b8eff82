/*
 * Contract for objects that write their state into an XmlNode and restore it from one.
 */
using System.Xml;

namespace Raldatro.DrareTro.Base
{
    public interface IPersistable
    {
        void GetProperties(XmlNode Properties);
        void SetProperties(XmlNode Properties);

        XmlDocument XMLSkeleton
        {
            get;
        }
    }
}
