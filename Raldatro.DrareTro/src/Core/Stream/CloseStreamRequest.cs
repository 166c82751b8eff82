using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using Raldatro.Attributes;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// Handles the requirements for a \CloseStreamRequest packet, which tells a client to close
	/// the stream &amp; socket.
	/// </summary>
	/// <example>
	/// <code>
	/// CloseStreamRequest csr = new CloseStreamRequest();
	/// csr.XmlStreamID = XmlStreamLevel.Stream;
	/// csr.SocketID = 12345;
	/// csr.CloseReason = ConnectionCloseReason.UnknownClose;
	/// </code>
	/// </example>
	[XmppReferenceAttribute("draft-ietf-xmpp-core-12.html_def-streams", "Stream Namespace Schema")]
	[XmppReferenceAttribute("draft-ietf-xmpp-core-12.html_xmlstreams-error", "Stream Errors")]
	[XmppReferenceAttribute("draft-ietf-xmpp-core-12.html_xmlstreams-features", "Stream Information")]
	[TraceableAttribute(TraceLevel.AllInformation)]
	public sealed class CloseStreamRequest : StreamPacket
	{
		private ConnectionCloseReason _reason;

		/// <summary>
		/// Constructs an instance of the \CloseStreamRequest.
		/// </summary>
		public CloseStreamRequest() : base()
		{
			// Every constructor starts from UnknownClose and hides culture info on the stream
			// element.
			_reason = ConnectionCloseReason.UnknownClose;
			this.HideCultureInfo = true;

			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose("Creating CloseStream", GetType());
		}

		/// <summary>
		/// Constructs an instance of the \CloseStreamRequest with a specific close reason.
		/// </summary>
		public CloseStreamRequest(ConnectionCloseReason reason) : base()
		{
			_reason = ConnectionCloseReason.UnknownClose;
			this.HideCultureInfo = true;
			// Overwrites the default set just above.
			_reason = reason;

			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(GetType(), "Creating CloseStream with reason {0}", reason);
		}

		/// <summary>
		/// Constructs an instance of the \CloseStreamRequest for a specific socket.
		/// </summary>
		public CloseStreamRequest(long scktID) : base()
		{
			_reason = ConnectionCloseReason.UnknownClose;
			this.HideCultureInfo = true;
			this.SocketID = scktID;
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(GetType(), "Creating CloseStream with Socket ID {0}", scktID);
		}

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Takes a string from an XML file and returns the ConnectionCloseReason.
		/// </summary>
		public static ConnectionCloseReason ConnectionCloseReasonFromString (string s)
		{
			// Matching is case-insensitive. A null string throws, and any unrecognized text maps
			// to UnknownClose.
			switch (s.ToLower())
			{
				case "unexpecteddisconnect":
					return ConnectionCloseReason.UnexpectedDisconnect;
				case "connectionterminated":
					return ConnectionCloseReason.ConnectionTerminated;
				// The default shares this case, so an unknown string maps to UnknownClose.
				case "unknownclose":
				default:
					return ConnectionCloseReason.UnknownClose;
				case "sessionstreamclosed":
					return ConnectionCloseReason.SessionStreamClosed;
			}
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Takes a ConnectionCloseReason and returns a string representing an XML version.
		/// </summary>
		public static string ConnectionCloseReasonToString( ConnectionCloseReason r )
		{
			// Writes the enum name in its original casing, which FromString reads back
			// case-insensitively. An undefined value gives an empty string.
			switch (r)
			{
				case ConnectionCloseReason.SessionStreamClosed:
					return "SessionStreamClosed";
				case ConnectionCloseReason.UnexpectedDisconnect:
					return "UnexpectedDisconnect";
				case ConnectionCloseReason.ConnectionTerminated:
					return "ConnectionTerminated";
				case ConnectionCloseReason.UnknownClose:
					return "UnknownClose";
				default:
					return string.Empty;
			}
		}
		//------------------------------------------------------------------------------------------

		/// <summary>
		/// Creates a new instance of the packet for the packet pool.
		/// </summary>
		/// <returns>Returns a new instance of the packet.</returns>
		public override Packet CreateInstance()
		{
			return new CloseStreamRequest();
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Takes information from fields on the object and sets them into the XmlNode.
		/// </summary>
		/// <param name="properties">The XmlNode to set properties into.</param>
		public override void GetProperties(System.Xml.XmlNode properties)
		{
			// Does not call base.GetProperties. It only writes the close reason attribute onto the
			// stream element.
			XmlElement e = properties["stream:stream"];
			XMLNodeUtilities.SetAttribute(e, "StreamCloseReason", ConnectionCloseReasonToString(_reason));
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Obtains the skeleton XML string for an XML TCP connection close.
		/// </summary>
		public override string GetXMLFragment()
		{
			// The wire form is only the closing tag, so the XML properties are not part of what is
			// sent.
			return "</stream:stream>";
		}
		//------------------------------------------------------------------------------------------


		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Determines if the packet matches the staticized XML packet.
		/// </summary>
		/// <param name="XML">The XML packet to compare.</param>
		/// <returns>True if the packet matches, false if not.</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement docElement = XML.DocumentElement;
			// Matches on the literal prefixed name and an xmlns:stream attribute, so a stream that
			// uses another prefix will not match.
			return (
				(docElement.Name.Equals("stream:stream"))
				&&
				(docElement.GetAttribute("xmlns:stream").Equals("http://etherx.jabber.org/streams"))
				);
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets properties to the values on the XmlNode.
		/// </summary>
		/// <param name="properties">The XmlNode to retrieve properties from.</param>
		public override void SetProperties(XmlNode properties)
		{
			// A missing attribute gives an empty string, which maps to UnknownClose. A missing
			// stream element throws.
			_reason = ConnectionCloseReasonFromString(properties["stream:stream"].GetAttribute("StreamCloseReason"));
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the reason to close the server connection.
		/// </summary>
		/// <example>
		/// <code>
		/// CloseStreamRequest csr = new CloseStreamRequest();
		/// csr.CloseReason = ConnectionCloseReason.UnknownClose;
		/// </code>
		/// </example>
		public ConnectionCloseReason CloseReason
		{
			get
			{
				return _reason;
			}
			set 
			{
				_reason = value; 
			}
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Builds and returns the XML skeleton of the message.
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get 
			{ 
				XmlDocument doc = new XmlDocument();

				// Gives the element a "stream" prefix bound to the streams namespace.
				doc.AppendChild(doc.CreateElement("stream:stream", "http://etherx.jabber.org/streams" ));

				return doc;
			}
		}
		//------------------------------------------------------------------------------------------
	}
}
