/*
 * Builds an iq set in the muc#owner namespace that carries a jabber:x:data form as a DataSubmit
 * extension. It names IQResultResponse as the reply type, which CreateResponsePacket instantiates.
 * Serializing keeps the child nodes the base writes, then makes sure an x element of type submit
 * exists under query.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// Summary description for RoomConfigurationRequest.
	/// </summary>
	public class RoomConfigurationRequest : Raldatro.DrareTro.Core.IQ.IQSetPacket
	{
		public RoomConfigurationRequest() : base("http://jabber.org/protocol/muc#owner", typeof(Raldatro.DrareTro.Core.IQ.IQResultResponse))
		{
			this.AddExtension(new DataSubmit());
		}

        public RoomConfigurationRequest(JabberID roomJID) : this()
		{
			this.To = roomJID;
		}

		/// <summary>
		/// Unlike the other constructors, this one does not chain to the default, so no empty form
		/// is added besides the supplied one.
		/// </summary>
		public RoomConfigurationRequest(JabberID roomJID, DataSubmit submitForm) : base("http://jabber.org/protocol/muc#owner", typeof(Raldatro.DrareTro.Core.IQ.IQResultResponse), roomJID)
		{
			this.AddExtension(submitForm);
		}

		public DataSubmit DataElements
		{
			get
			{
				return this.Extensions[typeof(DataSubmit)] as DataSubmit;
			}
		}

		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetPropertiesPreserveChildNodes(properties);
			XmlElement iq = properties["iq"];
			XmlElement query = iq["query"];
			XmlElement x = XMLNodeUtilities.GetCreateElement(query, "x", "jabber:x:data", false);
			x.SetAttribute("type", "submit");
		}


		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
			if(root.Name.Equals("iq") && root.GetAttribute("type").Equals("set"))
			{
				XmlElement query = XMLNodeUtilities.GetElement(root, "query", "http://jabber.org/protocol/muc#owner");
				// Any submit form matches here; CreateInstantRoomRequest narrows this to an x
				// element with no children.
				if(query != null && query.ChildNodes.Count > 0)
				{
					XmlElement x = XMLNodeUtilities.GetElement(query, "x", "jabber:x:data");
					if(x != null && x.GetAttribute("type").Equals("submit"))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
