using System;
using System.Runtime.Serialization;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// The account lacks the permission an administration operation needs.
	/// </summary>
	[Serializable]
	public class DraretroSecurityException : System.ApplicationException
	{
		public DraretroSecurityException() : base("The account is not permitted to perform this operation.")
		{}

		public DraretroSecurityException(string message) : base(message)
		{}

		protected DraretroSecurityException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// <summary>
	/// The server did not authorize the account for an administration component.
	/// </summary>
	[Serializable]
	public class NotAuthorizedException : DraretroSecurityException
	{
		public NotAuthorizedException() : base("The account is not authorized to use this administration component.")
		{}

		public NotAuthorizedException(string message) : base(message)
		{}

		protected NotAuthorizedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// <summary>
	/// A role operation was refused.
	/// </summary>
	[Serializable]
	public class RoleOperationException : System.ApplicationException
	{
		public enum UniqueErrorCode
		{
			RoleOperationException_RoleNotDeleted
		}

		private readonly bool _isFatal;
		private readonly UniqueErrorCode _errorCode;

		public RoleOperationException(bool isFatal, UniqueErrorCode errorCode, Exception innerException)
			: base(errorCode == UniqueErrorCode.RoleOperationException_RoleNotDeleted ? "The built-in role cannot be deleted." : errorCode.ToString(), innerException)
		{
			_isFatal = isFatal;
			_errorCode = errorCode;
		}

		protected RoleOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		public bool IsFatal { get { return _isFatal; } }

		public UniqueErrorCode ErrorCode { get { return _errorCode; } }
	}

	/// <summary>
	/// The admin service answered a command with a result that could not be used.
	/// </summary>
	[Serializable]
	public class AdminServiceBadResultException : System.ApplicationException
	{
		public AdminServiceBadResultException(string command) : base("The admin service returned a bad result for the command " + command + ".")
		{}

		protected AdminServiceBadResultException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}

	/// <summary>
	/// An IQ request was answered with an IQ error.
	/// </summary>
	[Serializable]
	public class IQErrorException : System.ApplicationException
	{
		private readonly Packet _response;

		public IQErrorException(Packet response) : base("The request was answered with an error.")
		{
			_response = response;
		}

		protected IQErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		public Packet Response { get { return _response; } }
	}
}
