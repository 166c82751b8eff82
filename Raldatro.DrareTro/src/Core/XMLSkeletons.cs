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
        XmlDocument IQSkeleton = new XmlDocument();
        // The local name is reused from the IQ getter, but the root element here is "message".
        IQSkeleton.AppendChild(IQSkeleton.CreateElement("message"));

        return IQSkeleton;
      }
    }

    public static XmlDocument Presence
    {
      get
      {
        XmlDocument IQSkeleton = new XmlDocument();
        // Same pattern as IQ, with a "presence" root element; each call returns a fresh document.
        IQSkeleton.AppendChild(IQSkeleton.CreateElement("presence"));

        return IQSkeleton;
      }
    }
  }
}
