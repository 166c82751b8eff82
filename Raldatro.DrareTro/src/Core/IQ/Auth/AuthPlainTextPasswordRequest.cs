using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Auth
{
	/// <summary>
	/// Non-SASL login (jabber:iq:auth) with the password in plain text.
	/// </summary>
	public class AuthPlainTextPasswordRequest : AuthRequest
	{
		private string _password;

		public AuthPlainTextPasswordRequest() : base()
		{
		}

		public AuthPlainTextPasswordRequest(String UserName, String password, String Resource) : base(UserName, Resource)
		{
			this._password = password;
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			// Relies on the iq and query elements existing once base.GetProperties has run, since
			// the indexers return null for a missing child.
			XMLNodeUtilities.SetElementText(properties["iq"]["query"], "password", this._password, "jabber:iq:auth");
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement docElem = XML.DocumentElement;
			// Matches only an iq of type set whose jabber:iq:auth query has a password child. An
			// iq without a type attribute yields an empty string here, so it fails the test.
			if (docElem.Name.Equals("iq") && docElem.GetAttribute("type").Equals("set"))
			{
				XmlElement queryElem = XMLNodeUtilities.GetElement(docElem, "query", "jabber:iq:auth");
				return queryElem != null && XMLNodeUtilities.GetElement(queryElem, "password", "jabber:iq:auth") != null;
			}
			return false;
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			this._password = XMLNodeUtilities.GetNodeText(properties["iq"]["query"]["password"]);
		}

		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}
	}
}
