using System;
using System.Xml;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
	/// <summary>
	/// Stream initiation request packet.
	/// </summary>
	public abstract class StreamInitiationRequest : IQSetPacket
	{
		/// <summary>
		/// A public static field, so assigning it changes the default for every later request and
		/// for parsing.
		/// </summary>
		public static string DefaultMimeType			= "binary/octect-stream";
		private string		 _mimeType;
		private string		 _profile;
		private string		 _streamID;
		private StreamMethodDataForm _streamMethodForm;

		#region Constructor(s)
		public StreamInitiationRequest() : 
			base( JabberConstants.NAMESPACE_STREAMINITIATION, Strings.si, typeof(StreamInitiationResponse))
		{	
			// Every constructor sets the default MIME type and a fresh method form so later
			// serialisation never meets a null form.
			_mimeType				= StreamInitiationRequest.DefaultMimeType;
			this.StreamMethodForm	= new StreamMethodDataForm();	
		}

		public StreamInitiationRequest(Type responseType) :
			base( JabberConstants.NAMESPACE_STREAMINITIATION, Strings.si, responseType)
		{
			_mimeType				= StreamInitiationRequest.DefaultMimeType;
			this.StreamMethodForm	= new StreamMethodDataForm();
		}

		public StreamInitiationRequest(string profile, string mimeType) :
			base( JabberConstants.NAMESPACE_STREAMINITIATION, Strings.si, typeof(StreamInitiationResponse))
		{
			_mimeType				= StreamInitiationRequest.DefaultMimeType;
			this.StreamMethodForm	= new StreamMethodDataForm();

			this._profile	= profile;
			// Overrides the default, so a null mimeType here is stored as null.
			this._mimeType	= mimeType;
		}


		public StreamInitiationRequest(Type responseType, JabberID to) : 
			base( JabberConstants.NAMESPACE_STREAMINITIATION, Strings.si, responseType, to) 
		{
			_mimeType				= StreamInitiationRequest.DefaultMimeType;
			this.StreamMethodForm	= new StreamMethodDataForm();
		}	

		public StreamInitiationRequest(string profile, string mimeType, string streamID, string[] streamMethods, 
			JabberID to) : 
			base( JabberConstants.NAMESPACE_STREAMINITIATION, Strings.si, typeof(StreamInitiationResponse), to) 
		{
			_mimeType				= StreamInitiationRequest.DefaultMimeType;
			this.StreamMethodForm	= new StreamMethodDataForm(streamMethods);

			this._profile	= profile;
			this._mimeType	= mimeType;
			this._streamID	= streamID;
		}
		public StreamInitiationRequest(Type responseType, JabberID to, string profile, string streamID, string mimeType) :
			base( JabberConstants.NAMESPACE_STREAMINITIATION, Strings.si, responseType,to)
		{	
			_mimeType				= StreamInitiationRequest.DefaultMimeType;
			this.StreamMethodForm	= new StreamMethodDataForm();

			this._profile	= profile;
			this._streamID   = streamID;
			this._mimeType	= mimeType;
	}		
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Create instance of this packet.
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			// Uses the runtime type so derived request types get instances of themselves; the type
			// needs a public parameterless constructor.
			return Activator.CreateInstance(this.GetType()) as StreamInitiationRequest;
		}

		/// <summary>
		/// Get the properties of the stream initiation into the XML node set
		/// </summary>
		/// <param name="properties">XML Node set to write the values to</param>
		public override void GetProperties (XmlNode properties)
		{
			base.GetProperties (properties);
			
			XmlElement iqNode				= properties[ "iq" ];
			XmlElement siNode				= iqNode[ Strings.si ];
			XMLNodeUtilities.SetAttribute( siNode, Strings.id, StreamID);
			XMLNodeUtilities.SetAttribute( siNode, Strings.mime_type, MimeType );
			XMLNodeUtilities.SetAttribute( siNode, Strings.profile, Profile );

			// The features element is created in the feature-negotiation namespace if absent
			// before the form writes into it.
			XmlElement streamMethodFormNode		= XMLNodeUtilities.GetCreateElement(siNode, Strings.features, JabberConstants.NAMESPACE_FEATURENEG, true);
			this.StreamMethodForm.GetProperties(streamMethodFormNode, true);
		}

		/// <summary>
		/// The XMLPacket received must match this object packet structure.
		/// </summary>
		/// <param name="XML">The XMLPacket recieved</param>
		/// <returns>Boolean. True if can be handled by this object</returns>
		public override bool MatchesXML( XmlDocument XML )
		{			   
			if(base.MatchesXML(XML))
			{
				XmlElement siNode = XML.DocumentElement[Strings.si];
				// Also matches on profile, so a request whose Profile is unset matches only
				// packets with an empty profile attribute.
				return siNode.GetAttribute(Strings.profile) == this.Profile;
			}

			return false;
		}

		/// <summary>
		/// Set the Packet properties from the XML node set
		/// </summary>
		/// <param name="properties">XML Node set to retrieve the values from</param>
		public override void SetProperties (XmlNode properties)
		{
			base.SetProperties (properties);

			XmlElement iqNode				= properties[ Strings.iq ];
			XmlElement siNode				= iqNode[ Strings.si ];

			this.StreamID			= siNode.GetAttribute( Strings.id);
			// Falls back to DefaultMimeType when the attribute is absent, unlike id and profile
			// which become empty strings.
			this.MimeType			= XMLNodeUtilities.GetNodeText( siNode.Attributes[ Strings.mime_type], DefaultMimeType);
			this.Profile			= siNode.GetAttribute( Strings.profile );
			
			// With false the features element is looked up and not added; the form then reads
			// whatever is returned.
			XmlElement streamMethodFormNode		= XMLNodeUtilities.GetCreateElement(siNode, Strings.features, JabberConstants.NAMESPACE_FEATURENEG, false);
			this.StreamMethodForm.SetProperties(streamMethodFormNode, true);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// MIME type of the stream content
		/// </summary>
		public string MimeType
		{
			get
			{
				return _mimeType;
			}
			set
			{
				_mimeType = value;
			}
		}


		/// <summary>
		/// Profile that defines the interface of the permitted content 
		/// and processing rules for the packet
		/// http://jabber.org/protocol/si/profile/file-transfer.
		/// </summary>
		public string Profile
		{
			get
			{
				return _profile;
			}
			set
			{
				_profile = value;
			}
		}
	
		/// <summary>
		/// Contains the randomly generated Stream Id
		/// </summary>
		public string StreamID
		{
			get
			{
				return _streamID;
			}
			set
			{
				_streamID = value;
			}
		}

		/// <summary>
		/// Set of Stream methods supported by the initiator of the si packet
		/// </summary>
		protected internal StreamMethodDataForm StreamMethodForm
		{
			get
			{
				return _streamMethodForm;
			}
			set
			{
				_streamMethodForm = value;
			}
		}

		/// <summary>
		/// List of stream methods supported
		/// </summary>
		public string[] StreamMethods
		{
			get
			{
				return this.StreamMethodForm.MethodList.Options.Values;
			}
			set
			{
				// Replaces all existing options; a null value is passed straight to AddRange.
				this.StreamMethodForm.MethodList.Options.Clear();
				this.StreamMethodForm.MethodList.Options.AddRange(value);
			}
		}
		#endregion
	}
}
