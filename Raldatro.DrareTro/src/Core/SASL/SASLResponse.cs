using System;
using System.Xml;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.TLS;
using System.Security.Cryptography.X509Certificates;
using Raldatro.Trace;
using Raldatro.Attributes;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// Handles the SASL reply response packet, which replies to a SASLChallenge by
	/// sending a bas64 encoded SASL response.
	/// </summary>
	[TraceableAttribute(TraceLevel.Info)]
	public sealed class SASLResponse : SASLPacket
	{
		/// <summary>
		/// Constructs an instance of the object.
		/// </summary>
		public SASLResponse() : base()
		{
			// Starts as an empty string rather than null, so GetProperties always writes text.
			_SASLResponse = String.Empty;
		}

		/// <summary>
		/// Constructs an instance of the object with a socketID.
		/// </summary>
		public SASLResponse(long socketID) : base()
		{
			_SASLResponse = String.Empty;
			SocketID = socketID;
		}

		/// <summary>
		/// Constructs an instance of the object with the required data properties.
		/// </summary>
		/// <param name="SASLResponse">A base 64 encoded string [the response].</param>
		public SASLResponse(string SASLResponse) : base()
		{
			_SASLResponse = String.Empty;
			// Base64 text is stored as given. It is not validated or decoded here.
			this.SASLResponseBas64 = SASLResponse;
		}

		/// <summary>
		/// Constructs an instance of the packet with a socketID and the response.
		/// </summary>
		public SASLResponse(long socketID, string SASLResponse) : base()
		{
			_SASLResponse = String.Empty;
			SocketID = socketID;
			SASLResponseBas64 = SASLResponse;
		}

		private string _SASLResponse;

		/// <summary>
		/// Creates a new instance of this class for use by a packet pool.
		/// </summary>
		public override Packet CreateInstance()
		{
			return new SASLResponse();
		}

		/// <summary>
		/// Returns a new packet representing the response from a 
		/// SASL exchange.
		/// </summary>
		public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
		{
			// Maps a reply to a typed packet by root name and SASL namespace. Any other root
			// returns null.
			XmlElement docElement = responseXML.DocumentElement;
			
			if (docElement.Name.Equals("challenge")
				&& docElement.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl")
			{
				SASLChallengeResponse response = new SASLChallengeResponse();
				response.LoadXML(responseXML);
				return response;
			}

			else if (docElement.Name.Equals("success")
				&& docElement.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl")
			{
				SASLSuccessResponse response = new SASLSuccessResponse();
				response.LoadXML(responseXML);
				return response;
			}

			else if (docElement.Name.Equals("failure")
				&& docElement.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl")
			{
				SASLFailureResponse response = new SASLFailureResponse();
				response.LoadXML(responseXML);
				return response;
			}

			return null;
		}


		/// <summary>
		/// Gets the data properties associated with the object.
		/// </summary>
		/// <param name="properties">The XmlNode to populate.</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
			// Assumes the skeleton already holds a "response" element, so that
			// properties["response"] is not null.
			XMLNodeUtilities.SetElementTextDontRemove(properties["response"], this._SASLResponse);
		}

		/// <summary>
		/// Determines if the packet matches the staticized XML packet.
		/// </summary>
		/// <param name="XML">The XML packet to compare.</param>
		/// <returns>True if the packet matches, false if not.</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement elem = XML.DocumentElement;
			
			// Matches on the unprefixed name, which suits the skeleton below, where the element is
			// created without a prefix.
			return elem.Name.Equals("response") 
				&& elem.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl";
		}

		/// <summary>
		/// Handles the response packet for a SASL response -> SASL challenge exchange.
		/// </summary>
		public override void OnResponsePacket(Packet responsePacket)
		{
			// Response must be assigned before the event is set, so a waiter woken by the event
			// always sees it.
			Response = responsePacket;

			// This signals the engine that we've got a response packet.
			ResponseEvent.Set();
		}

		/// <summary>
		/// Determines if the response matches the staticized packet.
		/// </summary>
		/// <param name="responseXML">The response to check.</param>
		/// <returns>True if the packet matches, false if not.</returns>
		public override bool ResponseMatchesXML(XmlDocument responseXML)
		{
			XmlElement elem = responseXML.DocumentElement;
			
			// This list of challenge, success and failure must stay in step with the branches in
			// CreateResponsePacket.
			return elem.Name.Equals("challenge")
				&& elem.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl"
				|| elem.Name.Equals("success")
				&& elem.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl"
				|| elem.Name.Equals("failure")
				&& elem.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl";
		}

		/// <summary>
		/// Sets the data properties associated with the object.
		/// </summary>
		/// <param name="properties">The XmlNode to set from.</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			_SASLResponse = XMLNodeUtilities.GetNodeText(properties["response"]);
		}

		/// <summary>
		/// Indicates if a response is required for this type of packet.
		/// </summary>
		public override bool ResponseRequired
		{
			get { return true; }
		}


		/// <summary>
		/// Gets or sets the SASL Response.
		/// </summary>
		public string SASLResponseBas64
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _SASLResponse; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _SASLResponse = value; }
		}

		/// <summary>
		/// Returns the XML skeleton for the packet.
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get { 
				XmlDocument doc = new XmlDocument();
				// No prefix is given, so the SASL namespace becomes the default namespace of the
				// element.
				doc.AppendChild(doc.CreateElement("response", "urn:ietf:params:xml:ns:xmpp-sasl"));
				return doc;
			}
		}
	}
}
