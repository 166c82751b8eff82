using System.Xml;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// An application-specific error condition element, carried in a stanza error next to the
    /// defined condition (for example no-valid-streams in the stream initiation namespace).
    /// </summary>
    public class ApplicationErrorCondition : XmlElement
    {
        public ApplicationErrorCondition(string conditionName, string namespaceURI)
            : base(string.Empty, conditionName, namespaceURI, new XmlDocument())
        {
        }
    }
}
