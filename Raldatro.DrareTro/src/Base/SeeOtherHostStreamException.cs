using System;
using System.Xml;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// This exception represents a see-other-host error as defined in RFC3920.
	/// </summary>
	/// <remarks>
	/// It is thrown when the server is being redirected to another host, as a result of
	/// a migration of an account to another server.
	/// </remarks>
	[Serializable]
	[Traceable(TraceLevel.Normal)] 
	public class SeeOtherHostStreamException: StreamException, ISerializable
	{

		//We'll use this for serialization and de-serialization
		private const String _otherHostNameSerialization = "otherHostName";
		/// <summary>
		/// Lets callers read the error kind without creating an instance.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.SeeOtherHost;

		// OtherHostName is being declared.
		private string _otherHostName;

		public SeeOtherHostStreamException() : base()
		{
			_otherHostName = string.Empty;
			// The constructors that take no socket ID set the error type after the base call,
			// because those base constructors take no type.
			ErrorType = StreamExceptionTypeEnum.SeeOtherHost;
		}

		public SeeOtherHostStreamException(long socketID) : base (socketID, string.Empty, StreamExceptionTypeEnum.SeeOtherHost)
		{ 
			_otherHostName = string.Empty;
		}

		public SeeOtherHostStreamException(string description) : base(description)
		{
			_otherHostName = string.Empty;
			ErrorType = StreamExceptionTypeEnum.SeeOtherHost;
		} // SeeOtherHostStreamException()

		public SeeOtherHostStreamException(long socketID, string description) : base(socketID, description, StreamExceptionTypeEnum.SeeOtherHost)
		{
			_otherHostName = string.Empty;
		}

		//This function deserializes a SeeOtherHostStreamException.  
		protected SeeOtherHostStreamException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Extract the data for the SeeOtherHostStreamException type from the SerializationInfo
			// variable.
			_otherHostName = string.Empty;
			// Throws if the stream being read was written without this entry; GetObjectData always
			// adds it.
			_otherHostName = info.GetString(_otherHostNameSerialization);
		}

		public SeeOtherHostStreamException(string description, Exception innerException) : base(description, innerException)
		{
			_otherHostName = string.Empty;
			ErrorType = StreamExceptionTypeEnum.SeeOtherHost;
		} // SeeOtherHostStreamException()

		public SeeOtherHostStreamException(long socketID, string description, Exception innerException) : base(socketID, description, StreamExceptionTypeEnum.SeeOtherHost, innerException)
		{
			_otherHostName = string.Empty;
		}

		public SeeOtherHostStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.SeeOtherHost, customExceptionInfo)
		{
			_otherHostName = string.Empty;
		}

		public SeeOtherHostStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.SeeOtherHost, innerException, customExceptionInfo)
		{
			_otherHostName = string.Empty;
		}



		// This is called when the type needs to be serialized.
		public override void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			// Stored under the same name that the deserializing constructor reads back.
			info.AddValue(_otherHostNameSerialization, OtherHostName);
			base.GetObjectData(info, context);
		} // GetObjectData()



		/// <summary>
		/// Writes the error information, including the name of the other host,
		/// into the specified XML node.
		/// </summary>
		/// <param name="Properties">The XML node that receives the error information.</param>
		public override void GetProperties(XmlNode Properties)
		{
			base.GetProperties(Properties);
			// Relies on the base having written a stream:error element with a see-other-host
			// child; if either is missing the indexer returns null and this line throws.
			Properties["stream:error"]["see-other-host"].InnerText = _otherHostName;
		}

		public override void SetProperties(XmlNode Properties)
		{
			base.SetProperties (Properties);
			// A missing see-other-host element gives an empty host name rather than null.
			this._otherHostName = XMLNodeUtilities.GetNodeText(Properties["stream:error"]["see-other-host"], String.Empty);
		}

		public string OtherHostName
		{
			get { return _otherHostName; }
			set { _otherHostName = value; }
		}

	} // SeeOtherHostStreamException
} // namespace Raldatro.DrareTro.Base
