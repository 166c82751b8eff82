using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// The server does not support the version of XMPP requested.
	/// </summary>
	[Serializable]
	[Traceable( TraceLevel.High )]
	public class UnsupportedVersionStreamException : StreamException
	{
		#region Static fields
		/// <summary>
		/// Exposes the type as a constant so it can be checked without creating an instance.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.UnsupportedVersion;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public UnsupportedVersionStreamException()
			:
			base()
		{
			// Base constructors without a type argument leave ErrorType to be set here, as in the
			// other description-only overloads.
			ErrorType = StreamExceptionTypeEnum.UnsupportedVersion;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="socketID"></param> 
		public UnsupportedVersionStreamException( long socketID )
			:
			base( socketID, string.Empty, StreamExceptionTypeEnum.UnsupportedVersion )
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description"></param>
		public UnsupportedVersionStreamException( string description )
			:
			base( description )
		{
			ErrorType = StreamExceptionTypeEnum.UnsupportedVersion;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="socketID"></param>
		/// <param name="description"></param>
		public UnsupportedVersionStreamException( long socketID, string description )
			:
			base( socketID, description, StreamExceptionTypeEnum.UnsupportedVersion )
		{

		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected UnsupportedVersionStreamException( SerializationInfo info, StreamingContext context )
			:
			base( info, context )
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description"></param>
		/// <param name="innerException"></param>
		public UnsupportedVersionStreamException( string description, Exception innerException )
			:
			base( description, innerException )
		{
			ErrorType = StreamExceptionTypeEnum.UnsupportedVersion;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="socketID"></param>
		/// <param name="description"></param>
		/// <param name="innerException"></param>
		public UnsupportedVersionStreamException( long socketID, string description, Exception innerException )
			:
			base( socketID, description, StreamExceptionTypeEnum.UnsupportedVersion, innerException )
		{

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="socketID"></param>
		/// <param name="description"></param>
		/// <param name="customExceptionInfo"></param>
		public UnsupportedVersionStreamException( long socketID, string description, XmlElement customExceptionInfo )
			:
			base( socketID, description, StreamExceptionTypeEnum.UnsupportedVersion, customExceptionInfo )
		{

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="socketID"></param>
		/// <param name="description"></param>
		/// <param name="innerException"></param>
		/// <param name="customExceptionInfo"></param>
		public UnsupportedVersionStreamException( long socketID, string description, Exception innerException, XmlElement customExceptionInfo )
			:
			base( socketID, description, StreamExceptionTypeEnum.UnsupportedVersion, innerException, customExceptionInfo )
		{

		}
		#endregion
	}
}
