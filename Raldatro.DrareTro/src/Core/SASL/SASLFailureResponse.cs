using System;
using System.Diagnostics;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// <para>Used by the server to indicate that the SASL negotiation failed and should be retried.</para>
	/// </summary>
	[Traceable(Raldatro.Trace.TraceLevel.High)]
	public sealed class SASLFailureResponse  : SASLPacket
	{
		/// <summary>
		/// Defaults to the enum's zero value until a constructor or SetProperties sets it.
		/// </summary>
		private SASLExceptionTypeEnum _SASLErrorResponse;
		private SASLException _underlyingException = null;

		#region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="SASLFailureResponse"/>class.
        /// </summary>
		public SASLFailureResponse() 
			:
			base()
		{
		}

        /// <summary>
        /// Creates a new instance of the <see cref="SASLFailureResponse"/> class.
        /// </summary>
        /// <param name="ex">The underlying exception.</param>
		public SASLFailureResponse( SASLException ex )
			:
			this()
		{
			// ex must not be null; its type and culture are copied into the packet.
			UnderlyingException = ex;
			SASLErrorResponse = ex.ErrorType;
			Culture = ex.Culture;
		}

        /// <summary>
        /// Creates a new instance of the <see cref="SASLFailureResponse"/> class.
        /// </summary>
        /// <param name="SASLErrorResponse">The error response.</param>
		public SASLFailureResponse( SASLExceptionTypeEnum SASLErrorResponse )
			:
			this()
		{
			this.SASLErrorResponse = SASLErrorResponse;
		}

        /// <summary>
        /// Creates a new instance of the <see cref="SASLFailureResponse"/> class.
        /// </summary>
        /// <param name="socketID">The socket ID.</param>
		public SASLFailureResponse( long socketID )
		{
			// This overload does not chain to this(), unlike the others.
			SocketID = socketID;
		}

        /// <summary>
        /// Creates a new instance of the <see cref="SASLFailureResponse"/> class.
        /// </summary>
        /// <param name="socketID">The socket ID.</param>
        /// <param name="ex">The underlying exception.</param>
		public SASLFailureResponse( long socketID, SASLException ex )
			:
			this( socketID )
		{
			UnderlyingException = ex;
			SASLErrorResponse = ex.ErrorType;
			Culture = ex.Culture;
		}

        /// <summary>
        /// Creates a new instance of the <see cref="SASLFailureResponse"/> class.
        /// </summary>
        /// <param name="socketID">The socket ID.</param>
        /// <param name="SASLErrorResponse">The error response.</param>
		public SASLFailureResponse( long socketID, SASLExceptionTypeEnum SASLErrorResponse )
			:
			this( socketID )
		{
			this.SASLErrorResponse = SASLErrorResponse;
		}
		#endregion Constructors

		#region Public Methods
		/// <summary>
		/// <para>Creates and returns and new instance of SASLFailureResponse.  Additional copies of the packet can be created using this method.</para>
		/// </summary>
		public override Packet CreateInstance()
		{
			return new SASLFailureResponse();
		}

		/// <summary>
        /// Gets properties from the given <see cref="XmlNode"/> .
		/// </summary>
		/// <param name="properties">The XmlNode to add class information to.</param>
		public override void GetProperties( XmlNode properties )
		{
			// Clearing first keeps a repeated call from stacking condition elements.
			properties[ "failure" ].RemoveAll();
			XMLNodeUtilities.SetAttribute( properties[ "failure" ], "xmlns", "urn:ietf:params:xml:ns:xmpp-sasl");			
			base.GetProperties(properties);
			// The single child element named after the error type is the whole failure condition.
			properties[ "failure" ].AppendChild ( properties[ "failure" ].OwnerDocument.CreateElement( SASLException.ConvertErrorResponseEnumToString(SASLErrorResponse), "urn:ietf:params:xml:ns:xmpp-sasl" ));
		}

		/// <summary>
        /// Determines whether the specified <see cref="XmlDocument"/> matches
		/// the packet.
		/// </summary>
		/// <param name="XML">A <see cref="XmlDocument"/> containing <see cref="XmlNode"/>s which are to be compared with this packet.</param>
		/// <returns>True if the XML matches the packet.</returns>
		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			XmlElement rootElement = XML.DocumentElement;
			if( rootElement.Name.Equals( "failure" ) )
			{				
				// A failure element in another namespace is not a SASL failure.
				if( rootElement.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl" )
					return true;
			}
			return false;
		}

		/// <summary>
        /// Parses the properties from the given <see cref="XmlNode"/>.
		/// </summary>
		/// <param name="properties">
        /// The properties, encapsulated in an <see cref="XmlNode"/>,
		/// to be used to fill the packet's values.
		/// </param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);			
			try
			{		
				// A missing child or unknown condition name ends up as Aborted rather than an
				// exception.
				SASLErrorResponse = SASLException.ConvertErrorResponseStringToEnum(properties["failure"].FirstChild.Name);
			}
			catch(Exception)
			{
				SASLErrorResponse = SASLExceptionTypeEnum.Aborted;
			}
		}
		#endregion Public Methods

		#region Public  Properties
        /// <summary>
        /// Gets or sets the SASL error response.
        /// </summary>
        /// <value>The SASL error response.</value>
		public SASLExceptionTypeEnum SASLErrorResponse
		{
			[DebuggerStepThrough]
			get { return _SASLErrorResponse; }
			[DebuggerStepThrough]
			set { _SASLErrorResponse = value; }
		}

        /// <summary>
        /// Gets or sets the underlying exception.
        /// </summary>
        /// <value>The underlying exception.</value>
		public SASLException UnderlyingException
		{
			[DebuggerStepThrough]
			get { return _underlyingException; }
			[DebuggerStepThrough]
			set { _underlyingException = value; }
		}

        /// <summary>
        /// Gets the XML skeleton.
        /// </summary>
        /// <value>The XML skeleton.</value>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument retDoc = new XmlDocument();
				retDoc.AppendChild ( retDoc.CreateElement( "failure", "urn:ietf:params:xml:ns:xmpp-sasl") );
				return retDoc;
			}
		}
		#endregion Public Properties
	}

}
