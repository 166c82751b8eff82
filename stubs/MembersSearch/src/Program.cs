// Stand-in for the RalviRel members web service (MembersSearch, SOAP rpc/encoded): the operations the TordaVel client calls, served on loopback from the members in members.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ChatApp.Utils;

namespace MembersSearch
{
    public static class Program
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string EncNs = "http://schemas.xmlsoap.org/soap/encoding/";
        private const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";
        private static MemberStore store;

        /// <summary>
        /// MembersSearch.exe [--store FILE] [--prefix URL] | add USERNAME PASSWORD NAME [COMPANY] [COUNTRY] | cc MEMBER_ID CC_MEMBER_ID
        /// </summary>
        public static int Main(string[] args)
        {
            List<string> rest = new List<string>(args);
            string file = Option(rest, "--store", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "members.xml"));
            string prefix = Option(rest, "--prefix", "http://localhost:8090/");
            store = new MemberStore(file);
            if (rest.Count >= 4 && rest[0] == "add")
            {
                XElement member = store.Add(rest[1], rest[2], rest[3], rest.Count > 4 ? rest[4] : null, rest.Count > 5 ? rest[5] : null);
                Console.WriteLine((string)member.Attribute("member_id"));
                return 0;
            }
            if (rest.Count == 3 && rest[0] == "cc")
            {
                store.Find(int.Parse(rest[1])).Add(new XElement("cc", new XAttribute("id", rest[2])));
                store.Save();
                return 0;
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("MembersSearch listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static string Option(List<string> args, string name, string value)
        {
            int i = args.IndexOf(name);
            if (i < 0 || i + 1 >= args.Count)
                return value;
            value = args[i + 1];
            args.RemoveRange(i, 2);
            return value;
        }

        private static void Handle(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlElement call = (XmlElement)request.GetElementsByTagName("Body", SoapNs)[0].FirstChild;
            while (call != null && call.NodeType != XmlNodeType.Element)
                call = (XmlElement)call.NextSibling;
            Dictionary<string, string> p = new Dictionary<string, string>();
            foreach (XmlNode node in call.ChildNodes)
                if (node is XmlElement)
                    p[node.LocalName] = node.InnerText;
            string action = context.Request.Headers["SOAPAction"] ?? string.Empty;
            string typeNs = action.Contains("ralvirel.com") ? "http://www1.ralvirel.com/soap/MembersSearch" : "http://www.members-portal.example/soap/MembersSearch";
            object result = Invoke(call.LocalName, p, context.Request.RemoteEndPoint.Address.ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (XmlWriter w = XmlWriter.Create(context.Response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteAttributeString("xmlns", "soapenc", null, EncNs);
                w.WriteAttributeString("xmlns", "xsi", null, XsiNs);
                w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                w.WriteAttributeString("xmlns", "tns", null, typeNs);
                w.WriteStartElement("Body", SoapNs);
                w.WriteAttributeString("encodingStyle", SoapNs, EncNs);
                w.WriteStartElement(call.LocalName + "Response", string.Empty);
                WriteValue(w, "return", result);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            }
        }

        private static object Invoke(string operation, Dictionary<string, string> p, string remoteAddress)
        {
            switch (operation)
            {
                case "getUserId":
                    return Members(SignedIn(p["username"], p["password"]));
                case "GetInitializationInfo":
                case "GetInitializationInfoUpdated":
                    int version = int.Parse(Cryptography.Decrypt3DESString(p["encryptedCurrentVersion"]));
                    List<KeyValuePair<string, object>> info = new List<KeyValuePair<string, object>>
                    {
                        Field("PublicIP", remoteAddress),
                        Field("CorrectVersion", (version >= (int)store.Root.Attribute("minimumVersion")).ToString().ToLower())
                    };
                    if (operation == "GetInitializationInfoUpdated")
                        info.Add(Field("updateRequired", (version < (int)store.Root.Attribute("latestVersion")).ToString().ToLower()));
                    return new Struct(operation == "GetInitializationInfo" ? "versionIP" : "versionIPupdated", info);
                case "searchByUserName":
                    return Search(p["username"], p["userid"], "UserName");
                case "searchByName":
                    return Search(p["username"], p["userid"], "Name");
                case "searchByCompany":
                    return Search(p["company"], p["userid"], "Company");
                case "SearchByProductKeyword":
                case "SearchBuyerByProduct":
                    return Search(p["productKeyword"], p["userid"], "Products");
                case "userSuggestions":
                    XElement me = SignedIn(p["username"], p["password"]);
                    return Members(me == null ? Enumerable.Empty<XElement>() : store.Members.Where(m => m != me).Take(10));
                case "sendinvitemail":
                    XElement from = SignedIn(p["username"], p["password"]);
                    XElement to = store.Find(int.Parse(p["recieverId"]));
                    if (from != null && to != null)
                        store.AddInvitation((int)from.Attribute("member_id"), (int)to.Attribute("member_id"));
                    return new Struct("emailconfirm", new List<KeyValuePair<string, object>>
                    {
                        Field("result", (from != null && to != null).ToString().ToLower()),
                        Field("reason", from == null ? "Sign in failed." : to == null ? "No such member." : string.Empty)
                    });
                case "getCCAccounts":
                    XElement owner = store.Find(int.Parse(p["userid"]));
                    return new Items("ccAccountData", owner == null ? new List<Struct>() : owner.Elements("cc").Select(cc => store.Find((int)cc.Attribute("id"))).Where(m => m != null)
                        .Select(m => new Struct("ccAccountData", new List<KeyValuePair<string, object>> { Field("id", (string)m.Attribute("member_id")), Field("name", (string)m.Attribute("Name")) })).ToList());
                case "UpdateTordavel":
                    XElement update = store.Root.Element("update");
                    return update == null ? string.Empty : update.ToString();
                case "UpdateContactImporter":
                    return 0;
                case "ShowContactImporter":
                    return "false";
                default:
                    Console.WriteLine(operation + ": " + string.Join(", ", p.Values));
                    return "true";
            }
        }

        private static XElement SignedIn(string userName, string password)
        {
            return store.Authenticate(Cryptography.Decrypt3DESString(userName), Cryptography.Decrypt3DESString(password));
        }

        private static Items Search(string text, string self, string attribute)
        {
            text = text.ToLower();
            return Members(store.Members.Where(m => ((string)m.Attribute(attribute) ?? string.Empty).ToLower().Contains(text) && (string)m.Attribute("member_id") != self));
        }

        private static Items Members(XElement member)
        {
            return Members(member == null ? Enumerable.Empty<XElement>() : new[] { member });
        }

        private static Items Members(IEnumerable<XElement> members)
        {
            string[] names = { "UserName", "Name", "Membership", "Joined", "Industry", "InvitationStatus", "Country", "Company", "City" };
            return new Items("member", members.Select(m => new Struct("member", new[] { Field("member_id", (int)m.Attribute("member_id")) }
                .Concat(names.Select(n => Field(n, (string)m.Attribute(n) ?? string.Empty))).ToList())).ToList());
        }

        private static KeyValuePair<string, object> Field(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        private static void WriteValue(XmlWriter w, string name, object value)
        {
            w.WriteStartElement(name);
            Struct s = value as Struct;
            Items items = value as Items;
            if (s != null)
            {
                w.WriteAttributeString("type", XsiNs, "tns:" + s.Type);
                foreach (KeyValuePair<string, object> field in s.Fields)
                    WriteValue(w, field.Key, field.Value);
            }
            else if (items != null)
            {
                w.WriteAttributeString("type", XsiNs, "soapenc:Array");
                w.WriteAttributeString("arrayType", EncNs, "tns:" + items.Type + "[" + items.Values.Count + "]");
                foreach (Struct item in items.Values)
                    WriteValue(w, "item", item);
            }
            else
            {
                w.WriteAttributeString("type", XsiNs, value is int ? "xsd:int" : "xsd:string");
                w.WriteString(Convert.ToString(value));
            }
            w.WriteEndElement();
        }

        private class Struct
        {
            public readonly string Type;
            public readonly List<KeyValuePair<string, object>> Fields;

            public Struct(string type, List<KeyValuePair<string, object>> fields)
            {
                Type = type;
                Fields = fields;
            }
        }

        private class Items
        {
            public readonly string Type;
            public readonly List<Struct> Values;

            public Items(string type, List<Struct> values)
            {
                Type = type;
                Values = values;
            }
        }
    }
}
