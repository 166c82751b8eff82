using System.Xml;

namespace Raldatro.DrareTro.Core
{
  /// <summary>
  /// A lot of Jabber objects have an associated XMlNode skeleton.
  /// This class simply gives a few convenience Methods to retrieve those skeletons.
  /// </summary>
  public class XMLSkeletons
  {
    protected XMLSkeletons()
    {
    }

    /// <summary>
    /// Each getter builds a new document, so callers may change the returned skeleton without
    /// affecting later calls.
    /// </summary>
    public static XmlDocument IQ
    {
      get
      {
        XmlDocument IQSkeleton = new XmlDocument();
        IQSkeleton.AppendChild(IQSkeleton.CreateElement("iq"));

        return IQSkeleton;
      }
    }

    public static XmlDocument Message
    {
      get
      {
        XmlDocument MessageSkeleton = new XmlDocument();
        // The root element here is "message".
        MessageSkeleton.AppendChild(MessageSkeleton.CreateElement("message"));

        return MessageSkeleton;
      }
    }

    public static XmlDocument Presence
    {
      get
      {
        XmlDocument PresenceSkeleton = new XmlDocument();
        // Same pattern as IQ, with a "presence" root element; each call returns a fresh document.
        PresenceSkeleton.AppendChild(PresenceSkeleton.CreateElement("presence"));

        return PresenceSkeleton;
      }
    }
  }
}
