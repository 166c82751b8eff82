using System;
using System.Runtime.Serialization;
using Raldatro.DrareTro.Core.Stream;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Summary description for FeatureNotFoundInXMLException.
	/// </summary>
	[Serializable]
	public class FeatureNotFoundInXMLException : Raldatro.DrareTro.Base.XMPPException, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the FeatureNotFoundInXMLException class.
		/// </summary>
		public FeatureNotFoundInXMLException() 
		{
		}
		/// <summary>
		/// Initializes a new instance of the FeatureNotFoundInXMLException class.  This sets the <b>description</b> parameter.
		/// </summary>
		/// <param name="description">A description for the exception and how it happened</param>
		public FeatureNotFoundInXMLException(string description) 
			: base(description)
		{}

		/// <summary>
		/// Initializes a new instance of the FeatureNotFoundInXMLException class for the given feature and XML.
		/// </summary>
		/// <param name="feature">The Stream Feature that was not found in xml (uses FriendlyName)</param>
		/// <param name="xml">The XML containing the feature</param>
		public FeatureNotFoundInXMLException(StreamFeature feature, string xml) 
			: base(string.Format("Feature '{0}' was not found in xml: {1}", feature.FriendlyName, xml))
		{}

		/// <summary>
		/// Initializes a new instance of the FeatureNotFoundInXMLException
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Serialization Context</param>
		protected FeatureNotFoundInXMLException(	SerializationInfo info,
			StreamingContext context): base(info, context) {}

		/// <summary>
		/// Initializes a new instance of the FeatureNotFoundInXMLException class with a description and an inner exception
		/// </summary>
		/// <param name="description">A description for the exception</param>
		/// <param name="innerException">Inner Exception</param>
		public FeatureNotFoundInXMLException(string description, Exception innerException) 
			:base(description, innerException)
		{}

	}
}
