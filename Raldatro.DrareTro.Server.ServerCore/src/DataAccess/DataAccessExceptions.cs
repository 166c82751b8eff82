using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
	[Serializable]
	public class StoredProcedureArgumentException : DrareTroDataException
	{
		public StoredProcedureArgumentException(string methodName)
			: base(string.Format("The stored procedure for {0} rejected its arguments.", methodName)) { }

		/// <summary>
		/// Binary serialization calls this constructor to rebuild the exception; without it
		/// deserialization fails.
		/// </summary>
		protected StoredProcedureArgumentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class InvalidDataSourceException : DrareTroDataException
	{
		public InvalidDataSourceException(string methodName)
			: base(string.Format("The configured data source does not support {0}.", methodName)) { }

		protected InvalidDataSourceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class DuplicateKeyException : DrareTroDataException
	{
		public DuplicateKeyException(string msg, Exception innerEx) : base(msg, innerEx) { }

		protected DuplicateKeyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class ParameterOverflowException : DrareTroDataException
	{
		/// <summary>
		/// {2} is the actual length and {1} the limit, e.g. ("Title", 50, 64) gives "The value of
		/// Title is 64 characters long; at most 50 are allowed."
		/// </summary>
		public ParameterOverflowException(string parameterName, int parameterMaxSize, int parameterActualSize)
			: base(string.Format("The value of {0} is {2} characters long; at most {1} are allowed.", parameterName, parameterMaxSize, parameterActualSize))
		{
			ParameterName = parameterName;
			ParameterMaxSize = parameterMaxSize;
			ParameterActualSize = parameterActualSize;
		}

		protected ParameterOverflowException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public string ParameterName { get; private set; }
		public int ParameterMaxSize { get; private set; }
		public int ParameterActualSize { get; private set; }
	}
}
