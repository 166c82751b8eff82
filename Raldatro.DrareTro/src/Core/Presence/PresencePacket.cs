using System.Diagnostics;
using System.Xml;

namespace Raldatro.DrareTro.Core.Presence
{
	/// <summary>
	/// PresencePacket should never be instantiated.  PresencePacket is used a base
	/// class for all other presence packets, and serves to group all presence
	/// packets into the same class.
	/// </summary>
	public abstract class PresencePacket : DrareTro.Base.Packet
	{
		#region Local Data Members

		string _id;

		#endregion

		#region Constructor Summary

		/// <summary>
		/// Constructs a new PresencePacket.
		/// </summary>
		public PresencePacket()
			: base()
		{
			// Packets made by any constructor have an empty ID, never null, until one is set.
			_id = string.Empty;
		}

		/// <summary>
		/// Constructs a new PresencePacket.
		/// </summary>
		/// <param name="to">
		/// The destination JabberID of the PresencePacket.
		/// </param>
		public PresencePacket(Base.JabberID to)
			: this()
		{
			To = to;
		}

		/// <summary>
		/// Constructs a new PresencePacket.
		/// </summary>
		/// <param name="to">
		/// The destination JabberID of the PresencePacket.
		/// </param>
		/// <param name="from">
		/// The From JabberID of the PresencePacket is generally NOT used since
		/// XMOM will automatically set the From attribute of packets to the FullJID
		/// of the sending Socket if it is not already set.
		/// </param>
		public PresencePacket(Base.JabberID to, Base.JabberID from)
			: this(to)
		{
			From = from;
		}


		/// <summary>
		/// Constructs a new PresencePacket.
		/// </summary>
		/// <param name="Id">
		/// Unique ID of PresencePacket
		/// </param>
		/// <param name="socketID">
		/// Unique ID of XMPPSocket that this packet is destined for.
		/// </param>
		public PresencePacket(string Id, long socketID)
			: this()
		{
			// Runs after this(), so the given ID replaces the empty default.
			ID = Id;
			SocketID = socketID;
		}

		#endregion

		/// <summary>
		/// Creates the error presence sent back to the sender of this presence. An error presence
		/// itself (<see cref="ErrorResponse"/>) answers with none.
		/// </summary>
		/// <param name="ex">Base.XMPPException to convert to an Error stanza.</param>
		/// <returns>The error presence, addressed back to the sender.</returns>
		public override Base.Packet CreateErrorResponsePacket(Base.XMPPException ex)
		{
			ErrorResponse error = new ErrorResponse(ID, SocketID, (Base.PacketException)ex);
			error.To = From;
			error.From = To;
			return error;
		}

		/// <summary>
		/// GetProperties overrides base class GetProperties to retrieve
		/// properties of PresencePacket instance into an XML node.
		/// </summary>
		/// <param name="properties">
		/// The properties node to populate with the properties of this
		/// <see cref="PresencePacket"/> instance.
		/// </param>
		public override void GetProperties(XmlNode properties)
		{
			// first fill with properties of parent
			base.GetProperties(properties);

			// then do the derived class properties
			Base.XMLNodeUtilities.SetAttribute(properties["presence"], "id", ID);
		}

		/// <summary>
		/// SetProperties overrides the base class SetProperties to convert the
		/// input XmlNode into the properties of this instance of the PresencePacket.
		/// </summary>
		/// <param name="properties">
		/// The XML node containing properties to set on this PresencePacket based on
		/// the specific node names defined by XMPP.
		/// </param>
		public override void SetProperties(XmlNode properties)
		{
			// first let the base class set properties it's aware of
			base.SetProperties(properties);
			// then set the properties of this class
			_id = properties["presence"].GetAttribute("id");
		}

		#region Properties

		/// <summary>
		/// Gets or Sets unique ID of an instance of a PresencePacket
		/// </summary>
		public string ID
		{
			[DebuggerStepThrough]
			get
			{
				return _id;
			}
			[DebuggerStepThrough]
			set
			{
				_id = value;
			}
		}

		/// <summary>
		/// TypeOfPacket is an override of the TypeOfPacket property of the
		/// XMOM.Base.Packet class.  It is used to identify this class as a
		/// particular type of packet for use in routing.
		/// </summary>
		public override Base.Packet.TypeOfPacketEnum TypeOfPacket
		{
			get
			{
				return (Base.Packet.TypeOfPacketEnum.Presence);
			}
		}

		/// <summary>
		/// Overrides base class XMLSkeleton property by returning the
		/// XMLSkeletons.Presence skeleton.
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				return (XMLSkeletons.Presence);
			}
		}

		#endregion
	}
}
