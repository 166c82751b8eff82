/*
 * Declares a serializable SASL exception for an invalid or unknown authentication mechanism. Each
 * public constructor gives the object the InvalidMechanism error type, either by passing it to the
 * SASLException base or by setting ErrorType after the base call. The overloads let a caller
 * attach a description, the packet that caused the failure, an inner exception and custom XML
 * detail in various combinations. The protected constructor rebuilds an instance from serialized
 * data.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	#region The Exceptions Below this Point are JIP SASLExceptions

	#region 1.  Invalid Mechanism
	/// <summary>
	///		The initiating party specified an invalid or unknown authentication mechanism
	/// </summary>
	[
	Serializable
	,Traceable(Raldatro.Trace.TraceLevel.Normal)
	]
	public class
		InvalidMechanismSASLException
		:
		SASLException,ISerializable
	{
		#region Constants
		/// <summary>
		/// Lets callers compare against this error type without creating an instance.
		/// </summary>
		public const SASLExceptionTypeEnum ERROR_TYPE = SASLExceptionTypeEnum.InvalidMechanism;
		#endregion
		#region Construction
		public
			InvalidMechanismSASLException
			() : base()
		{
			// The parameterless base constructor takes no error type, so the type is set here
			// after it runs.
			base.ErrorType = SASLExceptionTypeEnum.InvalidMechanism;
		}

		public		InvalidMechanismSASLException
			(string description)
			: base(description,SASLExceptionTypeEnum.InvalidMechanism)
		{
		}

		/// <summary>
		/// Rebuilds an instance during deserialization; no error type is set here, so the type
		/// comes only from what the base constructor restores from info.
		/// </summary>
		protected
			InvalidMechanismSASLException
			(
			SerializationInfo info,
			StreamingContext context
			)
			: base(info,context)
		{
		}

		public
			InvalidMechanismSASLException
			(
			string description,
			Packet originalPacket
			)
			: base(description,SASLExceptionTypeEnum.InvalidMechanism,originalPacket)
		{
		}


		public
			InvalidMechanismSASLException
			(
			string description,
			Exception innerException
			)
			: base(description,SASLExceptionTypeEnum.InvalidMechanism,innerException)
		{
			// The type was already passed to the base constructor; this line sets the same value
			// again after it.
			base.ErrorType = SASLExceptionTypeEnum.InvalidMechanism;
		}
		
		public
			InvalidMechanismSASLException
			(
			string description,
			Packet originalPacket,
			Exception innerException
			)
			: base(description,SASLExceptionTypeEnum.InvalidMechanism,originalPacket, innerException)
		{
		}
		
		public
			InvalidMechanismSASLException
			(
			string description,
			Packet originalPacket,
			XmlElement customExceptionInfo
			)
			: base(description,SASLExceptionTypeEnum.InvalidMechanism,originalPacket,customExceptionInfo)
		{
		}
		
		public
			InvalidMechanismSASLException
			(
			string description,
			Packet originalPacket,
			Exception innerException,
			XmlElement customExceptionInfo
			)
			: base(description,SASLExceptionTypeEnum.InvalidMechanism,originalPacket, innerException, customExceptionInfo)
		{
		}
		#endregion
	}
	#endregion
	#endregion
}
