using System.Net;
using System.Xml;
using Raldatro.Net.Security;
using Xunit;

namespace Raldatro.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Round-trips the entries through XML, so each test checks what ReadXml rebuilds.
        /// </summary>
        private static FilterCollection ReadBack(params string[] entries)
        {
            FilterCollection written = new FilterCollection();
            foreach (string entry in entries)
                written.Add(entry);
            XmlElement element = new XmlDocument().CreateElement("s2sfilters");
            written.WriteXml(element);
            FilterCollection read = new FilterCollection();
            read.ReadXml(element);
            return read;
        }

        [Fact]
        public void DenyListRefusesMatchingSubnetAddressAndDomain()
        {
            // Each entry is an action and a target: a slash gives a subnet with its mask, and a
            // leading "*." gives a domain suffix.
            FilterCollection filters = ReadBack("Deny 127.1.0.0/255.255.0.0", "Deny 127.0.0.7", "Deny *.example.com");

            Assert.False(filters.IsAllowed<IPSubnetFilter>(FilterAction.Deny, new IPEndPoint(IPAddress.Parse("127.1.2.3"), 5269)));
            Assert.True(filters.IsAllowed<IPSubnetFilter>(FilterAction.Deny, new IPEndPoint(IPAddress.Parse("127.2.0.1"), 5269)));
            Assert.False(filters.IsAllowed<IPFilter>(FilterAction.Deny, IPAddress.Parse("127.0.0.7")));
            // Domain matching ignores case.
            Assert.False(filters.IsAllowed<DomainNameFilter>(FilterAction.Deny, "chat.EXAMPLE.com"));
            Assert.True(filters.IsAllowed<DomainNameFilter>(FilterAction.Deny, "example.org"));
        }

        [Fact]
        public void AllowListAdmitsOnlyItsOwnMatches()
        {
            FilterCollection filters = ReadBack("Allow jabber.example", "Deny other.example");

            // Under AllowList only names matching an Allow entry pass. Under Off everything
            // passes, whatever the entries say.
            Assert.True(filters.IsAllowed<DomainNameFilter>(FilterAction.AllowList, "jabber.example"));
            Assert.False(filters.IsAllowed<DomainNameFilter>(FilterAction.AllowList, "other.example"));
            Assert.True(filters.IsAllowed<DomainNameFilter>(FilterAction.Off, "other.example"));
        }
    }
}
