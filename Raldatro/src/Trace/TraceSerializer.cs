using System;
using System.Globalization;
using System.Xml;

namespace Raldatro.Trace
{
    public enum Formatter
    {
        Text
    }

    public class TraceSerializer
    {
        public TraceSerializer(Formatter formatter)
        {
            Formatter = formatter;
        }

        public Formatter Formatter { get; private set; }

        public XmlDocument Serialize(TraceMessage message)
        {
            XmlDocument doc = new XmlDocument();
            // Not named "message": a trace message travels inside a message stanza, and the stream
            // reader ends a stanza at the first closing tag of its name.
            XmlElement root = doc.CreateElement("traceMessage");
            doc.AppendChild(root);
            // The round-trip format keeps the DateTime kind, which Deserialize restores with
            // RoundtripKind. The invariant culture keeps the text independent of machine settings.
            Add(root, "TimeStamp", message.TimeStamp.ToString("o", CultureInfo.InvariantCulture));
            // The level is stored as its integer, so stored messages depend on enum values, not
            // names.
            Add(root, "Level", ((int)message.MessageLevel).ToString(CultureInfo.InvariantCulture));
            Add(root, "Category", message.Category);
            Add(root, "ThreadID", message.ThreadID.ToString(CultureInfo.InvariantCulture));
            Add(root, "ThreadName", message.ThreadName);
            Add(root, "ClassName", message.ClassName);
            Add(root, "Message", message.MessageText);
            return doc;
        }

        public TraceMessage Deserialize(XmlDocument doc)
        {
            XmlElement root = doc.DocumentElement;
            TraceMessage message = new TraceMessage();
            // A missing element reads as empty. That is fine for the text fields, but it makes the
            // TimeStamp, Level and ThreadID parses throw.
            message.TimeStamp = DateTime.Parse(Get(root, "TimeStamp"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            message.MessageLevel = (TraceLevel)Int32.Parse(Get(root, "Level"), CultureInfo.InvariantCulture);
            message.Category = Get(root, "Category");
            message.ThreadID = Int32.Parse(Get(root, "ThreadID"), CultureInfo.InvariantCulture);
            message.ThreadName = Get(root, "ThreadName");
            message.ClassName = Get(root, "ClassName");
            message.MessageText = Get(root, "Message");
            return message;
        }

        private static void Add(XmlElement parent, string name, string value)
        {
            XmlElement el = parent.OwnerDocument.CreateElement(name);
            // Null text is written as an empty element, so a null ThreadName reads back as an
            // empty string.
            el.InnerText = value ?? String.Empty;
            parent.AppendChild(el);
        }

        private static string Get(XmlElement parent, string name)
        {
            XmlNode node = parent[name];
            return node == null ? String.Empty : node.InnerText;
        }
    }
}
