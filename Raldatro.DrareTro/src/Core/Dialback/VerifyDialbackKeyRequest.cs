using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Dialback
{
	/// <summary>
	/// Verifies that an incoming dialback key is valid.
	/// </summary>
	[TraceableAttribute(TraceLevel.Debug)]
	public class VerifyDialbackKeyRequest : DialbackPacket
	{
		private string		_dialbackID;
		private string		_dialbackKey;
		private string		_xmlSkeleton;

		public VerifyDialbackKeyRequest()
		{
			_dialbackID = string.Empty;
			_dialbackKey = string.Empty;

			// Each constructor loads the embedded skeleton; XMLSkeleton parses this string into a
			// new document on every read.
			_xmlSkeleton = Tools.GetXMLSkeleton( 
				"Raldatro.DrareTro.Core.Dialback.XMLSkeletons.VerifyDialbackKeyRequest.xml", 
				typeof ( VerifyDialbackKeyRequest ).Assembly );
		}

		public VerifyDialbackKeyRequest( Int64 socketID)
		{
			_dialbackID = string.Empty;
			_dialbackKey = string.Empty;

			_xmlSkeleton = Tools.GetXMLSkeleton( 
				"Raldatro.DrareTro.Core.Dialback.XMLSkeletons.VerifyDialbackKeyRequest.xml", 
				typeof ( VerifyDialbackKeyRequest ).Assembly );

			this.SocketID = socketID;
		}

		public VerifyDialbackKeyRequest( Int64 socketID, JabberID fromServer, 
			JabberID toServer)
		{
			_dialbackID = string.Empty;
			_dialbackKey = string.Empty;

			_xmlSkeleton = Tools.GetXMLSkeleton( 
				"Raldatro.DrareTro.Core.Dialback.XMLSkeletons.VerifyDialbackKeyRequest.xml", 
				typeof ( VerifyDialbackKeyRequest ).Assembly );

			this.SocketID = socketID;
			this.From = fromServer;
			this.To = toServer;
		}

		public VerifyDialbackKeyRequest( Int64 socketID, JabberID fromServer, 
			JabberID toServer,  string dialbackID, string dialbackKey)
		{
			_dialbackID = string.Empty;
			_dialbackKey = string.Empty;

			_xmlSkeleton = Tools.GetXMLSkeleton( 
				"Raldatro.DrareTro.Core.Dialback.XMLSkeletons.VerifyDialbackKeyRequest.xml", 
				typeof ( VerifyDialbackKeyRequest ).Assembly );

			this.SocketID = socketID;
			this.From = fromServer;
			this.To = toServer;
			this.DialbackID = dialbackID;
			this.DialbackKey = dialbackKey;
		}

		#region Warped from Packet

		public override Packet CreateResponsePacket( XmlDocument responseXML, ref bool isolate )
		{			
			XmlElement root = responseXML.DocumentElement;

			// Compared ordinally on the prefixed name, so the element must use the db prefix
			// exactly.
			if ( root.Name.Equals( "db:verify", StringComparison.Ordinal) )
			{
				// Valid and invalid replies map to their own packet types; any other type returns
				// null.
				if ( root.GetAttribute( "type").Equals( "valid", StringComparison.Ordinal) )
				{
					// Deal with a valid response.
					ValidDialbackKeyResponse pkt = new ValidDialbackKeyResponse();
					pkt.LoadXML( responseXML);
					return pkt;
				}
				else
					if ( root.GetAttribute( "type").Equals( "invalid", StringComparison.Ordinal) )
				{
					// Deal with invalid response.
					InvalidDialbackKeyResponse pkt = new InvalidDialbackKeyResponse();
					pkt.LoadXML( responseXML);
					return pkt;
				}
			}
			return null;
		}

		/// <summary>
		/// Invokes the base class' (<see cref="Packet"/><c>GetProperties</c> and
		/// adds additional information specific to this instance
		/// </summary>
		/// <param name="properties"><see cref="Packet"/>.<c>GetProperties</c></param>
		public override void GetProperties( XmlNode properties )
		{
			base.GetProperties( properties );

			// Assumes the skeleton supplies a db:verify element to write into.
			XMLNodeUtilities.SetAttribute( properties[ "db:verify" ], "id", DialbackID);
			// The key is the element text; the ID goes in the id attribute.
			XMLNodeUtilities.SetElementTextDontRemove( properties[ "db:verify" ], DialbackKey);
		}

		
		public override bool MatchesXML( XmlDocument XML )
		{
			XmlElement root = XML.DocumentElement;
			// A request carries no type attribute; replies carrying one are left to
			// ResponseMatchesXML.
			return root.Name.Equals( "db:verify", StringComparison.Ordinal) &&
				( string.IsNullOrEmpty( root.GetAttribute( "type" )) );
		}


		public override void OnResponsePacket( Packet responsePacket )
		{ 
			Response = responsePacket; 
			// Wakes any thread waiting for the reply after storing it, so the waiter reads a set
			// Response.
			ResponseEvent.Set();
		}

		/// <summary>
		/// This method is used to determine if the response has any additional packets
		/// after it.
		/// </summary>
		/// <param name="responseXML"></param>
		/// <returns></returns>
		public override bool ResponseMatchesXML( XmlDocument responseXML)
		{
			XmlElement root = responseXML.DocumentElement;

			if ( !root.Name.Equals( "db:verify", StringComparison.Ordinal) )
				return false;

			// Only valid or invalid replies count as responses; anything else is not routed to
			// this request.
			if ( !(root.GetAttribute( "type").Equals( "valid", StringComparison.Ordinal) ||
				root.GetAttribute( "type").Equals( "invalid", StringComparison.Ordinal)))
				return false;

			return true;
		}

		/// <summary>
		/// The default implementation will simply make a call to the client object 
		/// which will set its corresponding properties by reading this packet's
		/// properties.  This provides consistency in property handling and allows
		/// a developer to make calls such as ((MessagePacket)packet).GetProperties();
		/// If your packet contains new fields that were not in the base packet, you might
		/// chose to override SetProperties on your packet, and then call your
		/// clients set properties at the end of your packet's overridden method.
		/// </summary>
		public override void SetProperties( XmlNode properties)
		{
			base.SetProperties( properties);
			DialbackID = properties[ "db:verify"].GetAttribute( "id");
			DialbackKey = XMLNodeUtilities.GetNodeText(
				properties[ "db:verify"]);
		}

		#endregion Warped from Packet

		#region Instance properties

		public string DialbackID
		{
			get { return _dialbackID; }
			set { _dialbackID = value; }
		}

		public string DialbackKey
		{
			get { return _dialbackKey; }
			set { _dialbackKey = value; }
		}

		public override bool ResponseRequired
		{
			// Always true, so the sender treats the packet as awaiting a verify reply.
			get { return true; }
		}

		public override XmlDocument XMLSkeleton
		{
			get
			{
				// A new document each time, so callers may change the result without affecting
				// other packets.
				XmlDocument doc = new XmlDocument();
				doc.LoadXml( _xmlSkeleton);
				return doc;
			}
		}

		#endregion Instance properties
	}
}
