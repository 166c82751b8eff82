/*
 * Builds administrative report messages. Each method reads one report as a DataSet from
 * Data.Reports and wraps the DataSet's XML in a Report element that carries the report's name.
 * That element is appended to the payload of a MessagePacket addressed to the given JID under a
 * report title. The date-ranged reports pass startDate and endDate straight to the query.
 */
using System;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.ServerCore
{
    [Traceable(TraceLevel.Error)]    
	public class ServerReports
	{
		public static MessagePacket TopActiveUsers(JabberID toUserJID, DateTime startDate, DateTime endDate)
		{
		
			System.Data.DataSet ds = Data.Reports.ReadTopActiveUsers(startDate, endDate);

			MessagePacket msg = new MessagePacket(toUserJID, "Top Active Users Report");
            
			// The element is created from the payload's own document so that AppendChild can
			// attach it; XmlNode.AppendChild throws when the node belongs to another document.
			System.Xml.XmlElement xelem = msg.Payload.OwnerDocument.CreateElement("Report");
			xelem.SetAttribute("Name","TopActiveUsers");
			// GetXml yields the DataSet's XML with the DataSet name as its root, so that root sits
			// one level inside Report.
			xelem.InnerXml = ds.GetXml();

			msg.Payload.AppendChild(xelem);

			return msg;
		}

		public static MessagePacket TopInActiveUsers(JabberID toUserJID, DateTime startDate, DateTime endDate)
		{
			System.Data.DataSet ds = Data.Reports.ReadTopInActiveUsers(startDate, endDate);
            
			MessagePacket msg = new MessagePacket(toUserJID, "Top InActive Users Report");
            
			System.Xml.XmlElement xelem = msg.Payload.OwnerDocument.CreateElement("Report");
			xelem.SetAttribute("Name","TopInActiveUsers");
			xelem.InnerXml = ds.GetXml();

			msg.Payload.AppendChild(xelem);

			return msg;
		}

		public static MessagePacket TopStorageUsers(JabberID toUserJID)
		{
			System.Data.DataSet ds = Data.Reports.ReadTopStorageUsers();
            
			MessagePacket msg = new MessagePacket(toUserJID, "Top Storage Users Report");
            
			System.Xml.XmlElement xelem = msg.Payload.OwnerDocument.CreateElement("Report");
			xelem.SetAttribute("Name","TopStorageUsers");
			xelem.InnerXml = ds.GetXml();

			msg.Payload.AppendChild(xelem);

			return msg;
		}

		public static MessagePacket UsersCurrentlyOnline(JabberID toUserJID)
		{
			System.Data.DataSet ds = Data.Reports.ReadUsersCurrentlyOnline();
            
			MessagePacket msg = new MessagePacket(toUserJID, "Users Currently Online Report");
            
			System.Xml.XmlElement xelem = msg.Payload.OwnerDocument.CreateElement("Report");
			xelem.SetAttribute("Name","UsersCurrentlyOnline");
			xelem.InnerXml = ds.GetXml();

			msg.Payload.AppendChild(xelem);

			return msg;
		}

	}
}
