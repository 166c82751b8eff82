using System;
using System.ComponentModel.Design;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// An Abstract Authentication Mechanism implementing SASL support
	/// for client/server authentication.
	/// </summary>
	public abstract class AuthMechanism
	{
		private System.Type					_myType;
		private System.Security.Principal.IPrincipal _principal;
		private int							_priority;
		private bool						_tlsRequired;
		/// <summary>
		/// True unless a mechanism turns it off.
		/// </summary>
		private bool						_sendFirstResponse = true;

		/// <summary>
		/// Constructs a new instance of a client or server mechanism
		/// </summary>
		public AuthMechanism()
		{
			// Records the runtime subclass, not AuthMechanism, for MyType.
			_myType			= this.GetType();
		}

		/// <summary>
		/// Exposes the friendly name of the type of authentication performed
		/// by this mechanism.
		/// </summary>
		public abstract string FriendlyName
		{
			get;
		}

		/// <summary>
		/// Exposes the SASL Name of the type of authentication performed by this 
		/// mechanism.
		/// </summary>
		public abstract string Name
		{
			get;
		}
		
		/// <summary>
		/// Creates a new instance of this mechanism authenticator 
		/// </summary>
		/// <returns>A new, non-started instance of this mechanism negotiator.</returns>
		public abstract AuthMechanism CreateInstance();

		/// <summary>
		/// Generates a SASL Challenge from a mechanism request packet.
		/// </summary>
		/// <param name="mechReq"></param>
		/// <returns></returns>
		public virtual SASLPacket GenerateChallenge(SASLMechanismRequest mechReq)
		{
			// The defaults throw. A mechanism overrides only the steps of its role: challenge
			// generation on the server, response generation on the client.
			throw new System.ApplicationException(
				string.Format(
				"The {0} mechanism does not implement mechanism request processing.", 
				Name));			
		}
		
		/// <summary>
		/// Generates a SASL Challenge from a response
		/// </summary>
		/// <param name="respPacket"></param>
		/// <returns></returns>
		public virtual SASLPacket GenerateChallenge(SASLResponse respPacket)
		{
			throw new System.ApplicationException(
				string.Format(
				"The {0} mechanism does not implement response processing.", 
				Name));			
		}

		/// <summary>
		/// Generates a SASL Challenge request
		/// </summary>
		/// <returns>The initial SASL challenge request</returns>
		public virtual SASLMechanismRequest GenerateMechanismRequest()
		{
			// The request carries only Name. Subclasses override this to reset their own state
			// first.
			return new SASLMechanismRequest(Name);
		}

		/// <summary>
		/// Generates a SASL Response
		/// </summary>
		/// <param name="challengePacket"></param>
		/// <returns></returns>
		public virtual bool ProcessSuccess(SASLSuccessResponse successPacket)
		{
			return true;
		}

		public virtual bool SupportsChannelBinding
		{
			get { return false; }
		}

		public virtual SASLPacket GenerateResponse(SASLChallengeResponse challengePacket)
		{
			throw new System.ApplicationException(
				string.Format(
				"The {0} mechanism does not implement challenge processing.", 
				Name));			
		}
		
		/// <summary>
		/// Gets the name of the protocol associated with a valid stream feature
		/// that is intended for authentication.
		/// </summary>
		/// <param name="feature">The type of the feature from which to extract
		/// a name.</param>
		/// <exception cref="System.ArgumentException">Thrown if the feature is
		/// not a valid <see cref="StreamFeature"/> instance.</exception>
		/// <returns>The name of the feature specified.</returns>
		public static string GetName(Type feature)
		{
			// Needs a public parameterless constructor, or Activator throws before the
			// StreamFeature check. An instance is built only to read its Name.
			object instance = Activator.CreateInstance(feature);
			if(!(instance is StreamFeature))
			{
				throw new ArgumentException(
					"The type specified is not a StreamFeature.");
			}

			return (instance as StreamFeature).Name;
		}
				
		/// <summary>
		/// Defines the name of the mechanism passed to the protocol message.
		/// </summary>
		public virtual string InternalMechanismName
		{
			// Defaults to Name. Override it when the name used internally differs.
			get{return Name;}
		}

		/// <summary>
		/// Allows clients of this protocol handler to read the type of 
		/// protocol handler encapsulated by this object.
		/// </summary>
		public System.Type MyType
		{
			get{return _myType;}
		}

		/// <summary>
		/// Assigned to this stream feature when negotiation is complete.
		/// </summary>
		public System.Security.Principal.IPrincipal Principal
		{
			get{return _principal;}
			set{_principal = value;}
		}

		/// <summary>
		/// Allows either the server's sasl stream feature or the client to extract a 
		/// priority value from this stream during negotiation.
		/// </summary>
		public int Priority
		{
			get{return _priority;}
			set{_priority = value;}
		}

		
		/// <summary>
		/// Indicates whether we should send our first response in the success. This
		/// is only valid in response to the mechanism request, which is processed using 
		/// the GenerateChallenge(MechanismRequestPacket req) method.
		/// </summary>
		public bool SendFirstResponse
		{
			get{return _sendFirstResponse;}
			set{_sendFirstResponse = value;}
		}

		/// <summary>
		/// Indicates whether TLS negotiation is required before this mechanism may be used.
		/// </summary>
		public bool TLSRequired
		{
			get{return _tlsRequired;}
			set{_tlsRequired = value;}
		}		
	}
}
