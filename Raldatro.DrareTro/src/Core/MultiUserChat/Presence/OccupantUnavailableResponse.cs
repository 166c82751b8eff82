/*
 * Represents an unavailable presence that also carries the multi-user chat user extension. The
 * constructor attaches a MUCUserNamespaceProperties extension, and every room-related property
 * reads and writes through it via MUCProperties, so the packet keeps no fields of its own. The
 * copying constructor reloads the original packet's XML document instead of copying fields.
 * MatchesXML accepts a presence document that has a child "x" in the MUC user namespace.
 */
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Presence;

namespace Raldatro.DrareTro.Core.MultiUserChat.Presence
{
	public class OccupantUnavailableResponse : UnavailableRequest, IMUCUserNamespace
	{
		public OccupantUnavailableResponse()
			: base()
		{
			// Every property below needs this extension; without it MUCProperties would be null
			// and each getter or setter would throw.
			AddExtension(new MUCUserNamespaceProperties());
		}

		public OccupantUnavailableResponse(UnavailableRequest originalPresence)
			: this()
		{
			// The whole owner document of the original payload is loaded, so the new packet is
			// parsed from the same XML, including the MUC child.
			this.LoadXML(originalPresence.Payload.OwnerDocument);
		}

		#region Methods

		public override Packet CreateInstance()
		{
			return new OccupantUnavailableResponse();
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			// Only the "x" child is checked here; the presence's type attribute is not examined.
			if (XMLNodeUtilities.GetElement(XML["presence"],
					"x", RegisteredJabberNamespaces.MultiUserChatUser) == null)
				return false;

			return true;
		}

		#endregion

		#region Properties -- Defined via extension propertie mapping on MUCProperties

		public JabberID ActorJID
		{
			get { return MUCProperties.ActorJID; }
			set { MUCProperties.ActorJID = value; }
		}

		public MUCAffiliationEnum Affiliation
		{
			get { return MUCProperties.Affiliation; }
			set { MUCProperties.Affiliation = value; }
		}

		public JabberID AlternateVenueJID
		{
			get { return MUCProperties.AlternateVenueJID; }
			set { MUCProperties.AlternateVenueJID = value; }
		}

		public bool Destroy
		{
			get { return MUCProperties.Destroy; }
			set { MUCProperties.Destroy = value; }
		}

		public string DestroyReason
		{
			get { return MUCProperties.DestroyReason; }
			set { MUCProperties.DestroyReason = value; }
		}

		public JabberID ItemJID
		{
			get { return MUCProperties.ItemJID; }
			set { MUCProperties.ItemJID = value; }
		}

		public MUCUserNamespaceProperties MUCProperties
		{
			// The "as" cast gives null when no extension of this type is registered.
			get { return this.Extensions[typeof(MUCUserNamespaceProperties)] as MUCUserNamespaceProperties; }
		}

		public string NickName
		{
			get { return MUCProperties.NickName; }
			set { MUCProperties.NickName = value; }
		}

		public string Reason
		{
			get { return MUCProperties.Reason; }
			set { MUCProperties.Reason = value; }
		}

		public MUCRoleEnum Role
		{
			get { return MUCProperties.Role; }
			set { MUCProperties.Role = value; }
		}

		public MUCStatusEnum StatusCode
		{
			get { return MUCProperties.StatusCode; }
			set { MUCProperties.StatusCode = value; }
		}

		#endregion
	}
}
