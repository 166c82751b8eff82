using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// New instances always get the UnsupportedEncoding type. The deserialization constructor
	/// leaves the type to base(info, context).
	/// </summary>
	[Serializable]
	public class UnsupportedEncodingStreamException : StreamException
	{
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.UnsupportedEncoding;

		public UnsupportedEncodingStreamException()
		{
			ErrorType = StreamExceptionTypeEnum.UnsupportedEncoding;
		}

		protected UnsupportedEncodingStreamException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}
}
