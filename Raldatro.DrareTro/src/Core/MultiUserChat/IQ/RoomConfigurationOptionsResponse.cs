using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// Response door IQ: Get RoomConfigurationOptions Request
	///
	/// 01.'http://jabber.org/protocol/muc#owner'
	///
	/// </summary>
	public class RoomConfigurationOptionsResponse : IQResultPacket
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public RoomConfigurationOptionsResponse() : base( "http://jabber.org/protocol/muc#owner")
		{
			AddExtension( new DataForm());
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="form">
		/// The <see cref="DataForm"/> to use when constructing a new packet.
		/// </param>
		public RoomConfigurationOptionsResponse( DataForm form) : base( "http://jabber.org/protocol/muc#owner")
		{
			AddExtension( form);
		}

		/// <summary>
		/// Returns true if the XmlDocument complies to the XML format for this
		/// packet type.
		/// </summary>
		/// <returns></returns>
		public override bool MatchesXML( XmlDocument XML)
		{
			var doc = XML.DocumentElement;
			// Both checks must pass: the root must be an iq of type result, and only then is the
			// owner query searched.
			if ( doc.Name.Equals( "iq") && doc.GetAttribute( "type").Equals( "result"))
			{
				var query = XMLNodeUtilities.GetElement( doc, "query", "http://jabber.org/protocol/muc#owner");
				// An empty query is rejected before the data form lookup, so a bare result
				// acknowledging a submitted configuration does not match this packet type.
				if ( query != null && query.ChildNodes.Count > 0)
				{
					var x = XMLNodeUtilities.GetElement( query, "x", "jabber:x:data");
					// Only a data form of type form matches; submit, cancel or result forms in the
					// same query fall through to false.
					if ( x != null && x.GetAttribute( "type").Equals( "form"))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Null when no DataForm extension is attached, as the as cast yields null instead of
		/// throwing.
		/// </summary>
		public DataForm DataElements
		{
			get
			{
				return this.Extensions[ typeof( DataForm)] as DataForm;
			}
		}
	}
}
