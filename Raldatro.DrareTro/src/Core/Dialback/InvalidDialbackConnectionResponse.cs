/*
 * Recognizes and builds a dialback db:result packet whose type is invalid. Each constructor loads
 * the same embedded XML skeleton text, and XMLSkeleton parses it again on every read, while
 * property reading and writing are left entirely to DialbackPacket.
 */
using System;
using System.Xml;
using Raldatro.Trace;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Dialback
{
	/// <summary>
	/// Summary description for InvalidDialbackConnectionResponse.
	/// </summary>
	[Traceable(TraceLevel.Info)]
	public class InvalidDialbackConnectionResponse : DialbackPacket
	{
		private string _xmlSkeleton;

		public InvalidDialbackConnectionResponse() : base()
		{
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InvalidDialbackConnectionResponse.xml", typeof(InvalidDialbackConnectionResponse).Assembly);
		}

		public InvalidDialbackConnectionResponse(long socketID) : base()
		{
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InvalidDialbackConnectionResponse.xml", typeof(InvalidDialbackConnectionResponse).Assembly);
			this.SocketID = socketID;
		}

		/// <summary>
		/// Sets the socket, sending server and receiving server in one step; the other constructors
		/// don't set From or To.
		/// </summary>
		public InvalidDialbackConnectionResponse(long socketID, JabberID fromServer, JabberID toServer): base()
		{
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InvalidDialbackConnectionResponse.xml", typeof(InvalidDialbackConnectionResponse).Assembly);
			
			this.SocketID = socketID;
			this.From = fromServer;
			this.To = toServer;
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;

			// The qualified name is compared, so the element must carry the db prefix literally; a
			// missing type attribute gives an empty string and so no match.
			if(root.Name.Equals("db:result", StringComparison.Ordinal) && root.GetAttribute("type").Equals("invalid", StringComparison.Ordinal))
			{
				return true;
			}
			return false;
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
		}
		
		public override XmlDocument XMLSkeleton
		{
			get
			{
				// A new document on each read lets callers change the result without touching the
				// stored skeleton text.
				XmlDocument newSkeleton = new XmlDocument();
				newSkeleton.LoadXml(this._xmlSkeleton);
				return newSkeleton;
			}
		}
	}
}
