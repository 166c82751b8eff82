using System.Xml;
using System.Reflection;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.MultiUserChat.Presence
{
	/// <summary>
	/// A presence packet used to join a multi-user chat room.
	/// </summary>
	public class JoinRoomRequest : Core.Presence.AvailableRequest
	{
		#region Constructors
		/// <summary>
		/// Both constructors create history options so GetProperties never meets a null history
		/// unless the property is set to null.
		/// </summary>
		public JoinRoomRequest() : base()
		{
			_messageHistory = new MessageHistoryOptions();
		}

		public JoinRoomRequest(JabberID occupantJID)
			: base( occupantJID )
		{
			_messageHistory = new MessageHistoryOptions();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Converts the given AvailableRequest packet into a JoinRoomRequest
		/// </summary>
		/// <param name="ar"></param>
		/// <returns></returns>
		public static JoinRoomRequest Create( Core.Presence.AvailableRequest ar )
		{
			// This clone is never used; the new request is loaded from the XML of the original
			// packet instead.
			Core.Presence.AvailableRequest newCopy = (Core.Presence.AvailableRequest) ar.Clone();
			JoinRoomRequest newJoinRoomRequest = new JoinRoomRequest();
			newJoinRoomRequest.LoadXML( ar.GetXMLAsDomDocument() );
			// SocketID is copied by hand, since it does not travel in the XML.
			newJoinRoomRequest.SocketID = ar.SocketID;

			return newJoinRoomRequest;
		}


        /// <summary>
        /// Creates a new instance of this packet
        /// </summary>
        /// <returns>Packet</returns>
        public override Packet CreateInstance()
		{
			return new JoinRoomRequest();
		}

        /// <summary>
        /// Override this method and copy your custom XML to the given parameter
        /// </summary>
        /// <param name="properties">The custom XML</param>
        public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			// get the presence element
			XmlElement p = properties["presence"];

			// get the "x" element
            XmlElement xElement = XMLNodeUtilities.GetCreateElement(p, "x", "http://jabber.org/protocol/muc", true);
			
			// password
            XMLNodeUtilities.SetElementText(xElement, "password", _password, "http://jabber.org/protocol/muc");

            // also add history if any
            _messageHistory.GetProperties(xElement);
		}

        /// <summary>
        /// Checks whether the given XML matches this packet type
        /// </summary>
        /// <param name="XML">The XML being observed</param>
        /// <returns></returns>
        public override bool MatchesXML(XmlDocument XML)
		{
			// get the presence element
			XmlElement p = XML["presence"];

			// get the general JoinRoomRequest - <x>
            XmlElement xElement = XMLNodeUtilities.GetElement(p, "x", "http://jabber.org/protocol/muc");

            // if no general JoinRoomRequest
			if( xElement == null )
			{
				// not matched
				return false;
			}
			// Any presence carrying an x element in the muc namespace matches, regardless of its
			// contents.
			return true;
		}

        /// <summary>
        /// Override this method and copy your custom XML from the given parameter
        /// </summary>
        /// <param name="properties">The custom XML</param>
        public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			// get the presence node
			XmlElement p = properties["presence"];

			// get the "x" element
            XmlElement x = XMLNodeUtilities.GetCreateElement(p, "x", "http://jabber.org/protocol/muc", false);

			// get the password
			// can be either prefixed or non-prefixed since "x" is somewhat special
            XmlElement passwordElementWithNS = x["password", "http://jabber.org/protocol/muc"];
            // A password without the muc namespace is accepted as well; the namespaced one wins
            // when both are present.
            XmlElement passwordElement = x["password"];

            XmlElement chosenPasswordElement;
            if (passwordElementWithNS != null)
                chosenPasswordElement = passwordElementWithNS;
            else
                if (passwordElement != null)
                    chosenPasswordElement = passwordElement;
                else
                    chosenPasswordElement = null;
            
            // A missing password element yields an empty string rather than null.
            _password = XMLNodeUtilities.GetNodeText(chosenPasswordElement, string.Empty);

            // also get the history, if any
            MessageHistory.SetProperties(x);
		}
		#endregion

		#region Properties

		private MessageHistoryOptions _messageHistory;
        /// <summary>
        /// This object represents the options for specifying
        /// how much group chat history is to be returned
        /// </summary>
		public MessageHistoryOptions MessageHistory
		{
			// Setter accepts null, which makes GetProperties throw when it reads the history.
			get { return _messageHistory; }
			set { _messageHistory = value; }
		}

		private string _password;
        /// <summary>
        /// the password to use when joining
        /// </summary>
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

        /// <summary>
        /// Gets a packet that adheres to the XML schema of this packet type
        /// </summary>
        /// <returns>A new instance XML document. New instances always are returned, you don't have to modify the XML 
        /// returned, the packet library does this</returns>
        public override XmlDocument XMLSkeleton
		{
			get 
			{
				// Returns the shared presence skeleton; per the summary above, the packet library
				// supplies a new instance.
				return XMLSkeletons.Presence;
			}
		}
		#endregion
	}
}
