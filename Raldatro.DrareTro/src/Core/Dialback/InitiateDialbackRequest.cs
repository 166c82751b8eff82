/*
 * Dialback db:result request that carries a key as the text of its db:result element. Each
 * constructor loads the same skeleton by resource name from the assembly and starts with an empty
 * key. A response is required; a db:verify reply with no type attribute is turned into a
 * VerifyDialbackKeyRequest and handed back through Response and ResponseEvent.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Dialback
{
	/// <summary>
	/// Summary description for InitiateDialbackRequest.
	/// </summary>
	[Traceable(TraceLevel.Exception)]
	public class InitiateDialbackRequest : DialbackPacket
	{
		private string _dialbackKey;
		private string _xmlSkeleton;

		public InitiateDialbackRequest()
		{
			this._dialbackKey = String.Empty;
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InitiateDialbackRequest.xml", 
				typeof(InitiateDialbackRequest).Assembly);
		}

		public InitiateDialbackRequest(long socketID)
		{
			this._dialbackKey = String.Empty;
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InitiateDialbackRequest.xml", 
				typeof(InitiateDialbackRequest).Assembly);
			this.SocketID = socketID;
		}

		public InitiateDialbackRequest(long socketID, JabberID fromServer, JabberID toServer)
		{
			this._dialbackKey = String.Empty;
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InitiateDialbackRequest.xml", 
				typeof(InitiateDialbackRequest).Assembly);
			this.SocketID = socketID;
			this.From = fromServer;
			this.To = toServer;
		}

		public InitiateDialbackRequest(long socketID, JabberID fromServer, JabberID toServer, string dialbackKey)
		{
			this._dialbackKey = String.Empty;
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InitiateDialbackRequest.xml", 
				typeof(InitiateDialbackRequest).Assembly);
			this.SocketID = socketID;
			this.From = fromServer;
			this.To = toServer;
			// Overwrites the empty key set above; the other constructors leave it empty until
			// DialbackKey or SetProperties assigns it.
			this.DialbackKey = dialbackKey;
		}

		public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
		{
			XmlElement ResponseElement = responseXML.DocumentElement;
			Packet p = null;
			if(ResponseElement.Name.Equals("db:verify", StringComparison.Ordinal))
			{
				// GetAttribute returns an empty string for a missing attribute, so a missing and
				// an empty type both qualify; any other reply leaves p null.
				if(String.IsNullOrEmpty(ResponseElement.GetAttribute("type")))
				{
					p = new VerifyDialbackKeyRequest();
					p.LoadXML(responseXML);
				}
			}
		
			return p;
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);		
			XMLNodeUtilities.SetElementTextDontRemove(properties["db:result"], this._dialbackKey);
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement node = XML.DocumentElement;
			
			// Matches only a db:result root with no type, so a typed db:result is not taken as
			// this packet.
			return (node.Name.Equals("db:result", StringComparison.Ordinal) && String.IsNullOrEmpty(node.GetAttribute("type")));
		}

		public override void OnResponsePacket(Packet responsePacket)
		{
			// Response is stored before the event is set, so a thread released by ResponseEvent
			// already sees the reply.
			this.Response = responsePacket;
			this.ResponseEvent.Set();
		}

		public override bool ResponseMatchesXML(XmlDocument responseXML)
		{
			XmlElement node = responseXML.DocumentElement;
			return (node.Name.Equals("db:verify", StringComparison.Ordinal) && String.IsNullOrEmpty(node.GetAttribute("type")));
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);				
			// Reads back the text that GetProperties writes into the db:result element.
			this.DialbackKey = XMLNodeUtilities.GetNodeText(properties["db:result"]);
		}
		
		#region Properties
		///<summary>
		/// The key for dialback.
		///</summary>
		public string DialbackKey
		{
			get{return this._dialbackKey;}
			set{this._dialbackKey = value;}
		}

		/// <summary>
		/// Is a response required for this packet
		/// </summary>
		public override bool ResponseRequired
		{
			get
			{
				return(true);
			}
		}

		/// <summary>
		/// Gets the simple XMLSkeleton for this kind of packet
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				// Parses the stored skeleton again on each get, so every caller receives its own
				// document and edits to one do not reach the others.
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(_xmlSkeleton);
				return xml;
			}
		}
		#endregion
	}
}
