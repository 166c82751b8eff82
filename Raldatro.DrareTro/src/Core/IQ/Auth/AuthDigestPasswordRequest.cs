/*
 * Models a jabber:iq:auth set request that carries a digest credential in place of a plain
 * password. The constructors build a Digest from the password and a session ID. GetProperties
 * writes it as a digest element in the query, SetProperties reads it back from parsed XML, and
 * MatchesXML recognises this packet by that element.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Auth
{
	public class AuthDigestPasswordRequest : AuthRequest
	{
		private Digest _Digest;

		public AuthDigestPasswordRequest() : base()
		{
		} // AuthDigestPasswordRequest()

		public AuthDigestPasswordRequest(String UserName, String password, String Resource, String SessionID) : base(UserName, Resource)
		{
			this._Digest = new Digest(password, SessionID);
		} // AuthDigestPasswordRequest()

		/// <summary>
		/// Takes the user name and resource from the JabberID; its domain part is not used here.
		/// </summary>
		public AuthDigestPasswordRequest(JabberID User, String password, String SessionID) : base(User.UserName, User.Resource)
		{
			this._Digest = new Digest(password, SessionID);
		} // AuthDigestPasswordRequest()

		#region Packet behaviour methods

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			// Get <query>
			XmlElement IQ = properties["iq"];
			XmlElement query = IQ["query"];

			// With the parameterless constructor no Digest exists yet, so no digest element is
			// written until one is set.
			if (_Digest != null)
				XMLNodeUtilities.SetElementText(query, "digest", this.Digest.ToString(), "jabber:iq:auth");
		} // GetProperties()


		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement docElem = XML.DocumentElement;

			// Both checks are required: an iq whose type is set, and an auth query that contains a
			// digest child.
			if (docElem.Name.Equals("iq") && (docElem.GetAttribute("type").Equals("set")))
			{
				XmlElement queryElem = XMLNodeUtilities.GetElement(docElem, "query", "jabber:iq:auth");
				if (queryElem != null && XMLNodeUtilities.GetElement(queryElem, "digest", "jabber:iq:auth") != null)
					return true;
			}

			return false;
		} // MatchesXML()


		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			// Assumes the iq, query and digest elements are present, as MatchesXML has already
			// checked before this is called.
			XmlNode iq = properties["iq"];

			XmlNode query = iq["query"];

			XmlNode digest = query["digest"];

			// Extract the actual digest user password from response.
			this.Digest = new Digest(XMLNodeUtilities.GetNodeText(digest));
		} // SetProperties()
		#endregion


		public Digest Digest
		{
			get { return _Digest; }
			set	{ this._Digest = value;	}
		} // Digest


	} // AuthDigestPasswordRequest
} // namespace Raldatro.DrareTro.Core.IQ.Auth
