/*
 * Represents a dialback result packet that says a key was verified as valid, and recognizes such
 * packets by their root element. Each constructor loads the XML skeleton text through
 * Tools.GetXMLSkeleton from the given resource name and assembly, then sets the socket id and the
 * from and to server JIDs on the base packet where they are given. XMLSkeleton parses that cached
 * text into a new document on every read.
 */
using System.Xml;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Dialback
{
	/// <summary>
	/// For example, [5] once example.net has verified the key itself, it MUST 
	/// 	then send a valid or invalid result to example.com:
	///	 <db:result from='example.net'
	///			to='example.com'
	///			type='valid'/>
	/// </summary>
	[Traceable(TraceLevel.API)]
	public class ValidDialbackConnectionResponse : DialbackPacket
	{
        /// <summary>
        /// Raw skeleton text, kept as a string so that each XMLSkeleton read can parse its own
        /// copy.
        /// </summary>
        string _xmlSkeleton;

        #region Constructors
		public ValidDialbackConnectionResponse() : base()
		{
            _xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.ValidDialbackConnectionResponse.xml",
                typeof(ValidDialbackConnectionResponse).Assembly);
		}

		public ValidDialbackConnectionResponse(long socketID) : base()
		{
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.ValidDialbackConnectionResponse.xml",
                typeof(ValidDialbackConnectionResponse).Assembly);
			SocketID = socketID;
		}

		public ValidDialbackConnectionResponse(long socketID, JabberID fromServer, JabberID toServer)
			: base()
		{
			_xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.ValidDialbackConnectionResponse.xml",
                typeof(ValidDialbackConnectionResponse).Assembly);
			SocketID = socketID;
			From = fromServer;
			To = toServer;
		}
		#endregion

		#region Packet Impl
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
		}

		/// <summary>
		/// The root name is compared with its literal "db:result" prefix and the check is
		/// case-sensitive. A missing type attribute makes GetAttribute return an empty string, so
		/// the method returns false.
		/// </summary>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;

			return	(root.Name.Equals("db:result")
				&& root.GetAttribute("type").Equals("valid")) ;
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
		}
		#endregion

		public override XmlDocument XMLSkeleton
		{
			get 
			{
				// A new document on each call lets a caller edit the result without changing the
				// cached text or any other caller's copy.
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(_xmlSkeleton);
				return doc;
			}
		}
	}
}
