#region Using Clauses
using System;
using System.Runtime.Serialization;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore
{
	/// <summary>
	/// This is a general base DrareTroDataException class. All exceptions thrown
	/// by any DrareTro logic/data access classes are derived from this base class.
	/// </summary>
	[Serializable]
	public abstract class DrareTroDataException : System.Data.DataException, ISerializable
	{
		public DrareTroDataException() : base() { }

		public DrareTroDataException(string msg) : base(msg) { }

		public DrareTroDataException(string msg, Exception innerEx) : base(msg, innerEx) { }

		/// <summary>
		/// Lets derived [Serializable] exceptions deserialize, and each one needs its own matching
		/// constructor that calls this one.
		/// </summary>
		protected DrareTroDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
