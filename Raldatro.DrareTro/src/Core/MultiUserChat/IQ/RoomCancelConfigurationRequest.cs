/*
 * Builds an IQ set request in the muc#owner namespace that cancels room configuration by carrying
 * a DataCancel extension. MatchesXML recognizes such requests by their structure.
 */
using System;
using System.Xml;


using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// Cancels the configuration of a Conference Room
	/// </summary>
	public class RoomCancelConfigurationRequest : IQSetPacket
	{
		public RoomCancelConfigurationRequest() : base("http://jabber.org/protocol/muc#owner",
			typeof(IQResultResponse))
		{
			// The extension is added at construction, so DataElements finds it unless it is
			// removed later.
			AddExtension(new DataCancel());
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement messageNode = XML.DocumentElement;
			if(messageNode.Name.Equals("iq") && messageNode.GetAttribute("type").Equals("set"))
			{
				XmlElement queryNode = XMLNodeUtilities.GetElement(messageNode, "query", "http://jabber.org/protocol/muc#owner");

				// A query with no child nodes is rejected before the search for the data form.
				if(queryNode != null && queryNode.ChildNodes.Count > 0 )
				{
					XmlElement xNode = XMLNodeUtilities.GetElement(queryNode, "x", "jabber:x:data");

					// GetAttribute returns an empty string when the type is missing, so a form
					// with no type does not match.
					if(xNode != null && xNode.GetAttribute("type").Equals("cancel"))
						return true;
				}
			}

			return false;
		}
		#region Properties

		/// <summary>
		/// The "as" cast returns null if the extension is absent or of another type.
		/// </summary>
		public DataCancel DataElements
		{  get {return this.Extensions[typeof(DataCancel)] as DataCancel; }}

		#endregion
	}
}
