// Stand-in for the RalviRel members web service's member database: members, their CC accounts and the invitations sent, kept in an XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ChatApp.Utils;

namespace MembersSearch
{
    public class MemberStore
    {
        /// <summary>
        /// The salt the client puts before the password when it sends the password hash to the service.
        /// </summary>
        public const string HashPassword = "PASSWORD_SALT_PLACEHOLDER";
        private readonly string path;
        private readonly XDocument doc;

        public MemberStore(string path)
        {
            this.path = path;
            doc = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("members", new XAttribute("latestVersion", 7), new XAttribute("minimumVersion", 7)));
        }

        public XElement Root
        {
            get { return doc.Root; }
        }

        public IEnumerable<XElement> Members
        {
            get { return doc.Root.Elements("member"); }
        }

        public XElement Find(int id)
        {
            return Members.FirstOrDefault(m => (int)m.Attribute("member_id") == id);
        }

        /// <summary>
        /// The member whose user name (or email) and password hash both match; null otherwise.
        /// </summary>
        public XElement Authenticate(string userName, string passwordHash)
        {
            return Members.FirstOrDefault(m => (string.Equals((string)m.Attribute("UserName"), userName, StringComparison.OrdinalIgnoreCase) || string.Equals((string)m.Attribute("Email"), userName, StringComparison.OrdinalIgnoreCase))
                && (string)m.Attribute("password") == passwordHash);
        }

        public XElement Add(string userName, string password, string name, string company, string country)
        {
            int id = Members.Select(m => (int)m.Attribute("member_id")).DefaultIfEmpty(1000).Max() + 1;
            XElement member = new XElement("member", new XAttribute("member_id", id), new XAttribute("UserName", userName),
                new XAttribute("password", Cryptography.MD5(HashPassword + password).ToLower()), new XAttribute("Name", name),
                new XAttribute("Company", company ?? string.Empty), new XAttribute("Country", country ?? string.Empty),
                new XAttribute("Membership", "0"), new XAttribute("Joined", DateTime.Now.ToString("yyyy-MM-dd")));
            doc.Root.Add(member);
            Save();
            return member;
        }

        public void AddInvitation(int from, int to)
        {
            doc.Root.Add(new XElement("invitation", new XAttribute("from", from), new XAttribute("to", to), new XAttribute("sent", DateTime.Now.ToString("s"))));
            Save();
        }

        public void Save()
        {
            lock (doc)
                doc.Save(path);
        }
    }
}
