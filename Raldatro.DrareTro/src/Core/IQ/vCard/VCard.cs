using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.vCard
{
	/// <summary>
	/// The vcard-temp fields the server and clients exchange.
	/// </summary>
	public class VCard
	{
		private const string NS = RegisteredJabberNamespaces.VCard;

		public string Company;
		public string Country;
		public string Description;
		public string FirstName;
		public string FormattedName;
		public string Industry;
		public JabberID JabberID;
		public string Membership;
		public string NickName;

		/// <summary>
		/// Writes the fields as children of the vCard element; empty fields are left out.
		/// </summary>
		public void GetProperties(XmlElement vCardElement)
		{
			XMLNodeUtilities.SetElementText(vCardElement, "FN", FormattedName, NS);
			XMLNodeUtilities.SetElementText(XMLNodeUtilities.GetCreateElement(vCardElement, "N", NS, false), "GIVEN", FirstName, NS);
			XMLNodeUtilities.SetElementText(vCardElement, "NICKNAME", NickName, NS);
			// A null JabberID passes null, so it is treated like the other empty fields.
			XMLNodeUtilities.SetElementText(vCardElement, "JABBERID", JabberID == null ? null : JabberID.ToString(), NS);
			XMLNodeUtilities.SetElementText(vCardElement, "DESC", Description, NS);
			XMLNodeUtilities.SetElementText(XMLNodeUtilities.GetCreateElement(vCardElement, "ORG", NS, false), "ORGNAME", Company, NS);
			XMLNodeUtilities.SetElementText(XMLNodeUtilities.GetCreateElement(vCardElement, "ADR", NS, false), "CTRY", Country, NS);
			XMLNodeUtilities.SetElementText(vCardElement, "INDUSTRY", Industry, NS);
			XMLNodeUtilities.SetElementText(vCardElement, "MEMBERSHIP", Membership, NS);
		}

		/// <summary>
		/// Reads the fields from a vCard element; a null element leaves them unset.
		/// </summary>
		public void SetProperties(XmlElement vCardElement)
		{
			// Every field is reassigned below, so none keeps a value from an earlier read.
			if (vCardElement == null)
			{
				return;
			}
			FormattedName = Text(vCardElement, "FN");
			// Grouped fields go through the N, ORG and ADR parents. When a parent is missing, Text
			// receives null and returns null.
			FirstName = Text(vCardElement["N", NS], "GIVEN");
			NickName = Text(vCardElement, "NICKNAME");
			string jid = Text(vCardElement, "JABBERID");
			// An empty or missing JABBERID gives a null JabberID instead of one built from an
			// empty string.
			JabberID = string.IsNullOrEmpty(jid) ? null : new JabberID(jid);
			Description = Text(vCardElement, "DESC");
			Company = Text(vCardElement["ORG", NS], "ORGNAME");
			Country = Text(vCardElement["ADR", NS], "CTRY");
			Industry = Text(vCardElement, "INDUSTRY");
			Membership = Text(vCardElement, "MEMBERSHIP");
		}

		private static string Text(XmlElement parent, string name)
		{
			// Children are looked up in the vcard-temp namespace only. An element of the same name
			// in another namespace is read as missing.
			return parent == null ? null : XMLNodeUtilities.GetNodeText(parent[name, NS], null);
		}
	}
}
