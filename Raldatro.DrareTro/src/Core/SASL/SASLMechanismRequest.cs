using System;
using System.Xml;

using Raldatro.Net.Security;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// A <ref>SASLAuthRequest</ref> is the base response to a <ref>SASLMechanismRequest</ref>.
	/// A <ref>SASLAuthRequest</ref> is used to initiate an SASL authentication session and authenticate
	/// the Connection instance against a remote endpoint.
	/// </summary>
	[Traceable(TraceLevel.Low)]
	public sealed class SASLMechanismRequest : SASLPacket
	{
		private string _mechanism;
		private string _cdata;
	
		#region Construction 
		/// <summary>
		/// Create a new instance of <ref>SASLAuthRequest</ref>.
		/// </summary>
		public SASLMechanismRequest()
		{
			this._mechanism = string.Empty;
			this._cdata		= string.Empty;
		}
		
		/// <summary>
		/// Create a new instance of <ref>SASLAuthRequest</ref>.
		/// </summary>
		public SASLMechanismRequest(long socketID)
		{
			this._mechanism = string.Empty;
			this._cdata		= string.Empty;
			this.SocketID = socketID;
		}

		/// <summary>
		/// Create a new instance of <ref>SASLAuthRequest</ref>.
		/// </summary>
		/// <param name="mechanismName">Name of SASL mechanism to be used.</param>
		public SASLMechanismRequest(string mechanismName)
		{
			this._mechanism = string.Empty;
			this._cdata		= string.Empty;
			this.Mechanism	= mechanismName;
		}

		/// <summary>
		/// Create a new instance of <ref>SASLAuthRequest</ref>.
		/// </summary>
		/// <param name="mechanismName">Name of SASL mechanism to be used.</param>
		public SASLMechanismRequest(long socketID, string mechanismName)
		{
			this._mechanism = string.Empty;
			this._cdata		= string.Empty;
			this.SocketID = socketID;
			this.Mechanism	= mechanismName;
		}
		#endregion
		
		#region Get/Set Properties
		/// <summary>
		/// Name of SASL mechanism to be used for authentication.
		/// </summary>
		public string Mechanism
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this._mechanism;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this._mechanism = value;
			}
		}


		public string CData
		{
			get
			{
				return this._cdata;
			}
			set
			{
				this._cdata = value;
			}
		}
		#endregion

		#region Abstract Implementations
		/// <summary>
		/// Create a new instance of <ref>SASLAuthRequest</ref>
		/// </summary>
		/// <returns>New instance of <ref>SASLAuthRequest</ref></returns>
		public override Packet CreateInstance()
		{
			return new SASLMechanismRequest();
		}

		/// <summary>
		/// Create a new SASLResponse packet from the a given response XmlDocument.
		/// </summary>
		/// <param name="responseXML">The raw SASL response XML.</param>
		/// <returns>The new instance of SASLResponse</returns>
		/// <exception cref="Exception">Thrown by derived classes if unable to create response packet from XML.</exception>
		public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
		{
			XmlElement responseRootElement = responseXML.DocumentElement;

			if (responseRootElement.Name.Equals("challenge") && responseRootElement.NamespaceURI == SASL_NAMESPACE_URN)
			{
				SASLChallengeResponse packet = new SASLChallengeResponse();
				packet.LoadXML(responseXML);
				return packet;			
			}

			if (responseRootElement.Name.Equals("failure") && responseRootElement.NamespaceURI == SASL_NAMESPACE_URN)
			{
				SASLFailureResponse failureResponsePacket = new SASLFailureResponse();
				failureResponsePacket.LoadXML(responseXML);
				return failureResponsePacket;
			}

			/*
			* This could possibly change very soon.  SASL does specify a success element, but it is not always sent.
			*/
			return null;
		}

		/// <summary>
		/// Insert this object's properties into the specified properties node.
		/// </summary>
		/// <param name="properties">Properties to insert into.</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
			XmlElement authElement = properties["auth"];
			XMLNodeUtilities.SetAttribute(authElement, "mechanism", this.Mechanism);
			// Text is set without removing the element, so an empty initial-response payload still
			// yields an auth element.
			XMLNodeUtilities.SetElementTextDontRemove(authElement, this._cdata);
		}

		/// <summary>
		/// Indicates whether the given XML is an SASL auth element.
		/// </summary>
		/// <param name="XML">Raw XMLDocument to match</param>
		/// <returns>True if the XML matches this packet type.</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement rootElement = XML.DocumentElement;

			if (rootElement.Name.Equals("auth") && rootElement.NamespaceURI == SASL_NAMESPACE_URN)
				return true;

			return false;
		}

		/// <summary>
		/// Called by framework to let us know to stop waiting for a response.
		/// </summary>
		/// <param name="responsePacket">The response packet (may be null)</param>

		public override void OnResponsePacket(Packet responsePacket)
		{
			//set the response to the appropriate object (should be a class derived from SASLBase)
			this.Response		= responsePacket;

			//indicate to the system that the response has been received so that the caller
			//doesn't block on the Send() method forever.
			this.ResponseEvent.Set();
		}

			/// <summary>
		  /// Indicated whether this instance expects a response
		  /// </summary>
		  public override bool ResponseRequired
		  {
			  get
			  {
				  return true;
			  }
		  }

		/// <summary>
		/// Derived classes must override this to provide a blank XMLDocument with a well-formed
		/// list of elements for the packet.
		/// </summary>
		public override System.Xml.XmlDocument XMLSkeleton
		{
			get
			{
				// Built fresh on every get, so callers may change the document they are given.
				XmlDocument skeleton = new XmlDocument();
				skeleton.AppendChild(skeleton.CreateElement("auth", SASL_NAMESPACE_URN));
				return skeleton;
			}
		}

		/// <summary>
		  /// Indicates whether the given <ref>SASLFailure</ref> packet is a valid response to this
		  /// instance.
		  /// </summary>
		  /// <param name="responseXML">The raw response packet xml.</param>
		  /// <returns>True if the response packet matches this instance, false otherwise.</returns>
		  public override bool ResponseMatchesXML(XmlDocument responseXML)
		  {
			  XmlElement rootElement = responseXML.DocumentElement;

			  if (rootElement.Name.Equals("challenge") && rootElement.NamespaceURI == SASL_NAMESPACE_URN)
				  return true;

			  if (rootElement.Name.Equals("failure") && rootElement.NamespaceURI == SASL_NAMESPACE_URN)
				  return true;

			  return false;
		  }

		/// <summary>
		/// Fill the properties of this object given a properties node.
		/// </summary>
		/// <param name="properties">The properties to skim.</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			XmlElement authElement = properties["auth"];
			this.Mechanism = authElement.GetAttribute("mechanism");
			this._cdata = XMLNodeUtilities.GetNodeText(authElement);
		}
		#endregion
	}
}
