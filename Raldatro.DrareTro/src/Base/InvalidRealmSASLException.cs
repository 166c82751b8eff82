namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// The realm sent does not match one that the receiving entity supports
	/// </summary>
	[Serializable]
	public class InvalidRealmSASLException : SASLException, ISerializable
	{
		public const SASLExceptionTypeEnum ERROR_TYPE = SASLExceptionTypeEnum.InvalidRealm;

		public InvalidRealmSASLException(string description) : base(description, SASLExceptionTypeEnum.InvalidRealm)
		{}

		protected InvalidRealmSASLException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}
}
