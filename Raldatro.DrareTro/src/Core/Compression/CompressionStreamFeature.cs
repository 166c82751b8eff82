using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Compression;

namespace Raldatro.DrareTro.Core.Compression
{
	/// <summary>
	/// XMPP Compression Stream Feature. 
	/// This allows for compressed XMPP streams, protocol JEP-0138.
	/// </summary>
	public class CompressionStreamFeature : StreamFeature
	{
		/// <summary>
		/// Constant for the element name of the feature's method node
		/// </summary>
		private const string CHILD_NODE_NAME	= "method";
		/// <summary>
		/// Constant for the friendly name
		/// </summary>
		private const string FRIENDLY_NAME		= "Compression Stream Feature";
		/// <summary>
		/// Constant for the element name
		/// </summary>
		private const string NODE_NAME			= "compression";
		/// <summary>
		/// List of compression methods
		/// </summary>
		private List<string> _compressionMethods	= null;

		#region Constructor(s)

		/// <summary>
		/// Default Constructor for CompressionStreamFeature
		/// </summary>
		public CompressionStreamFeature()
			: base( true, NODE_NAME, FRIENDLY_NAME, new string[]{AuthMechanismsStreamFeature.Name})
		{
			// Starts empty so CreateFromFeatures can fill it only from what the remote side
			// advertised.
			_compressionMethods	= new List<string>();
		}

		/// <summary>
		/// Constructor for CompressionStreamFeature
		/// </summary>
		/// <param name="loadAvailableCompressors">
		/// A hint indicating whether or not to set *this* object to corrrespond 
		/// to all of the local compressors available.
		/// </param>
		public CompressionStreamFeature( bool loadAvailableCompressors )
			: base( true, NODE_NAME, FRIENDLY_NAME, new string[]{AuthMechanismsStreamFeature.Name})
		{
			_compressionMethods	= new List<string>();
			if(loadAvailableCompressors)
				this.LoadCurrentAvailableMethods();
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Returns whether or not the StreamFeature is contained within the StreamFeaturesPacket
		/// </summary>
		/// <param name="streamFeatures">A StreamFeaturesPacket</param>
		/// <returns>A bool</returns>
		public override bool ContainedInFeatures( StreamFeaturesResponse streamFeatures ) 
		{
			XmlNodeList featureRoot = streamFeatures.Features.GetElementsByTagName( NODE_NAME );
			// Records remote support as a side effect, so callers read _supportedAtRemoteEndpoint
			// only after this check.
			_supportedAtRemoteEndpoint = ( featureRoot.Count > 0 );
			return _supportedAtRemoteEndpoint;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Returns a new CompressionStreamFeature from a StreamFeaturesResponse. If the features
		/// response does not contain the necessary XML node, this function returns null.
		/// </summary>
		/// <param name="features">A StreamFeaturesPacket</param>
		/// <returns>A CompressionStreamFeature or null if the feature does not exist in the features</returns>
		public static CompressionStreamFeature CreateFromFeatures( StreamFeaturesResponse features )
		{
			CompressionStreamFeature feature	= new CompressionStreamFeature();
			// Packet mode is set before loading so SetProperties reads from the received features
			// rather than local state.
			feature._persistableMode			= PersistableModeEnum.Packet;

			if(feature.ContainedInFeatures(features))
			{
				feature.LoadFromFeatures(features);
				
				return feature;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Loads all of the available compressors.
		/// </summary>
		public void LoadCurrentAvailableMethods()
		{
			// Overwrites any methods already loaded with the local compressor list.
			_compressionMethods = new List<string>( CompressionFactory.GetAvailableCompressors() );
		}

		/// <summary>
		/// Set the tag's value from a packet. Use this for <c>Push</c> packets instead of the constructor.
		/// </summary>
		/// <param name="streamFeatures">The packet</param>
		/// <exception cref="FeatureNotFoundInXMLException">when the Feature does not exist in the XML</exception>
		public override void LoadFromFeatures(StreamFeaturesResponse streamFeatures)
		{
			XmlNodeList featureRoot = streamFeatures.Features.GetElementsByTagName( NODE_NAME );
			if( featureRoot.Count == 0)
			{
				throw new FeatureNotFoundInXMLException(this, streamFeatures.Features.OuterXml);
			}
			// Only the first compression element is used if several are present.
			XmlElement parentNode = (XmlElement)featureRoot[0];
			_persistableMode = PersistableModeEnum.Packet;
			// The parent is passed because SetProperties indexes Properties by the compression
			// element name.
			this.SetProperties( parentNode.ParentNode );
		}
		#endregion
		#region Properties
		/// <summary>
		/// Returns a list of the compression methods
		/// available
		/// </summary>
		public ReadOnlyCollection<string> CompressionMethods
		{
			get
			{
				// A read-only wrapper over the live list, so later loads show through an existing
				// wrapper.
				return new ReadOnlyCollection<string>( this._compressionMethods );
			}
		}

		/// <summary>
		/// Returns the name of the Compression Stream Feature
		/// </summary>
		public static string Name
		{
			get
			{
				return NODE_NAME;
			}
		}

		/// <summary>
		/// Return the XML definition for sending this feature to a client
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument xmlFeature	= new XmlDocument();

				xmlFeature.AppendChild( 
					xmlFeature.CreateElement( 
						NODE_NAME, 
						"http://jabber.org/features/compress") );

				return xmlFeature;
			}
		}
		#endregion

		#region XML Methods
		/// <summary>
		/// Gets the compression methods into the XML node set
		/// </summary>
		/// <param name="Properties">The XML Node set</param>
		public override void GetProperties (XmlNode Properties)
		{
			base.GetProperties (Properties);
			foreach(string methodName in _compressionMethods)
			{
				XmlElement childNode 
					= Properties[NODE_NAME].OwnerDocument.CreateElement( 
						CHILD_NODE_NAME,
						"http://jabber.org/features/compress");

				childNode.InnerText = methodName;
				Properties[NODE_NAME].AppendChild(childNode);
			}
		}

		/// <summary>
		/// Set the Properties from the XML node set
		/// </summary>
		/// <param name="Properties">The XML Node set</param>
		public override void SetProperties (XmlNode Properties)
		{
			base.SetProperties (Properties);
			// Clearing first means repeated loads replace the list rather than append duplicates.
			if(_compressionMethods.Count > 0)
				_compressionMethods.Clear();

			// Matches method elements by tag name at any depth, in document order, regardless of
			// namespace.
			foreach(XmlNode methodNode in Properties[NODE_NAME].GetElementsByTagName(CHILD_NODE_NAME))
				_compressionMethods.Add( methodNode.InnerText );
		}
		#endregion
	}
}
