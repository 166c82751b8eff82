using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// An Exception Encapsulating any Exception specific to the XMPP Socket Implementation.
	/// </summary>
	[Serializable]
	public class XMPPSocketException : Exception, ISerializable
	{
		/// <summary>
		/// Key under which SocketID is stored. GetObjectData and the deserializing constructor must
		/// use the same key, or reading fails.
		/// </summary>
		private const string _socketIDSerialization = "socketID";
		private long _socketID;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public XMPPSocketException()
		{
			// -1 marks an unknown socket, as SocketID documents.
			_socketID = -1;
		}

		/// <summary>
		/// Constructor specifying the XMPPSocket for which the error occurred
		/// </summary>
		/// <param name="errSocketID">The xmpp socket's ID</param>
		public XMPPSocketException(long errSocketID) : base(string.Format("XMPP Socket Exception on SocketID {0}", errSocketID))
		{
			_socketID = -1;
			_socketID = errSocketID;
		}

		/// <summary>
		/// Constructor which specifies the description of the exception
		/// </summary>
		/// <param name="description">The description of the exception.</param>
		public XMPPSocketException(string description) : base(description)
		{
			_socketID = -1;
		}

		/// <summary>
		/// Constructor which specifies the socket on which the error occurred and the description of the error
		/// </summary>
		/// <param name="errSocketID"></param>
		/// <param name="errString"></param>
		public XMPPSocketException(long errSocketID, string errString) :
			base(string.Format("{0} on SocketID {1}", errString, errSocketID))
		{
			// Message example: errString "Read failed" and ID 7 give "Read failed on SocketID 7".
			_socketID = -1;
			_socketID = errSocketID;			
		}

		/// <summary>
		/// Constructor for serialization/deserialization
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected XMPPSocketException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			_socketID = -1;
			// GetInt64 throws if the key is absent, so the data must have been written by
			// GetObjectData of this class.
			_socketID = info.GetInt64(_socketIDSerialization);
		}

		/// <summary>
		/// Constructor for specifying an exception description and inner exception
		/// </summary>
		/// <param name="description"></param>
		/// <param name="innerExeception"></param>
		public XMPPSocketException(string description, Exception innerExeception) : base(description, innerExeception)
		{
			_socketID = -1;
		}

		/// <summary>
		/// Constructor for specifying a socket, an exception description and inner exception
		/// </summary>
		/// <param name="errSocketID"></param>
		/// <param name="errString"></param>
		/// <param name="innerEx"></param>
		public XMPPSocketException(long errSocketID, string errString, Exception innerEx) : 
			base(string.Format("{0} on SocketID {1}", errString, errSocketID), innerEx)
		{
			_socketID = -1;
			_socketID = errSocketID;
		}

		/// <summary>
		/// Performs a serialization into an ISerializable object
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The socket ID is added alongside the base fields. Both must be written for the
			// protected constructor to rebuild the exception.
			info.AddValue(_socketIDSerialization, SocketID);

			base.GetObjectData (info, context);
		}

		#region Properties
		/// <summary>
		/// The ID of the socket for which the error has occurred. -1 if this is not known.
		/// </summary>
		public long SocketID
		{
			get { return _socketID; }
		}
		#endregion
	}
}
