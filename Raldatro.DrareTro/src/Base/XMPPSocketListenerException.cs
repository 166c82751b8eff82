using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for XMPPSocketListenerException.
	/// </summary>
	[Serializable]
	public class XMPPSocketListenerException : Exception, ISerializable
	{
		/// <summary>
		/// The same key is used when writing in GetObjectData and when reading in the serialization
		/// constructor, so the two must stay identical.
		/// </summary>
		private const string _listenerIDSerialization = "listenerID";
		/// <summary>
		/// -1 marks an exception created without a listener ID.
		/// </summary>
		private Int64 _listenerID = -1;

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		public XMPPSocketListenerException() 
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="errListenerID">The ListenerID of this instance.</param>
		public XMPPSocketListenerException(Int64 errListenerID) 
		{
			this._listenerID = errListenerID;
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="description">Description.</param>
		public XMPPSocketListenerException( String description ) : base( description )
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="errListenerID">The ListenerID of this instance.</param>
		/// <param name="errString">The Description of this instance.</param>
		public XMPPSocketListenerException( Int64 errListenerID, String errString ) 
			: base( errString )
		{
			this._listenerID = errListenerID;
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="info">Description.</param>
		/// <param name="context">Description.</param>
		protected XMPPSocketListenerException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			// Reads the value written by GetObjectData. A stream without this key makes GetInt64
			// throw a SerializationException.
			this._listenerID = info.GetInt64(_listenerIDSerialization);
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="description">Description.</param>
		/// <param name="innerExeception">The inner error that initially caused this.</param>
		public XMPPSocketListenerException( string description, Exception innerExeception ) 
			: base( description, innerExeception )
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="errListenerID">The ListenerID of this instance.</param>
		/// <param name="errString">The Description of this instance.</param>
		/// <param name="innerEx">The inner error that initially caused this.</param>
		public XMPPSocketListenerException( Int64 errListenerID, string errString, Exception innerEx ) 
			: base( errString, innerEx )
		{
			this._listenerID = errListenerID;
		}

		/// <summary>
		/// Serializes this object.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The listener ID must be added here or the serialization constructor cannot read it
			// back.
			info.AddValue(_listenerIDSerialization, this.ListenerID);

			base.GetObjectData(info, context);
		}
		
		/// <summary>
		/// Gets the ListenerID of this instance.
		/// </summary>
		public Int64 ListenerID
		{
			// Returns -1 when no listener ID was given.
			get {return this._listenerID;}
		}
	}
}
