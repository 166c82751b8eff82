#region Using Namespaces

using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;

using Raldatro.Trace;
#endregion Using Namespaces

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// The XMPPSockets class provides a set collection of <see cref="Raldatro.DrareTro.Base.XMPPSocket"/>
	/// objects whereby the objects are saved and referenced by thier respective SocketID.  The SocketID
	/// is a unique component within the running process which is assigned to a socket upon creation by the
	/// SocketManager.
	/// 
	/// The XMPPSockets object is thread safe.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class XMPPSockets : IDisposable, ICloneable
	{
		#region Private Instance Variables

		/// <summary>
		/// Is this object disposed?
		/// </summary>
		private volatile bool _disposed = false;
		/// <summary>
		/// Is this object disposed in progress?
		/// </summary>
		private volatile bool _disposedInProgress = false;
		/// <summary>
		/// My type as determined by getting the object's type.  This is more efficient
		/// and accurate than "typeof (this)".
		/// </summary>
		private Type _myType = null;

		/// <summary>
		/// The table or hash of sockets stored by SocketID.  The Hashtable is accessed by
		/// XMPPSocket, SocketID (long data type).
		/// </summary>
		private Dictionary<long, XMPPSocket> _sockets = new Dictionary<long, XMPPSocket>();

		/// <summary>
		/// The reader/writer lock.
		/// </summary>
		private ReaderWriterLock _rwLock = new ReaderWriterLock();

		#endregion

		#region Constructor

		/// <summary>
		/// Creates an empty socket collection.
		/// </summary>
		public XMPPSockets()
		{			
			// Memoize the object's type.  More efficient than using "typeof(this)" at
			// runtime.
			_myType = this.GetType();
		}

		#endregion Constructor

		/// <summary>
		/// Adds an item to the table.  An item whose SocketID is already present is rejected.
		/// </summary>
		/// <param name="item"></param>
		public void Add(XMPPSocket item)
		{
			// Check for a usable item.
			if (item.SocketID == XMPPSocket.SocketIDNotAssignedValue)
			{
				// -1 means no SocketID has been assigned yet, and such a socket cannot be keyed.
				// It is rejected before the lock is taken. A null item throws here when SocketID
				// is read.
				throw new SocketIDRequiredException(item.SocketID);
			}

			// A timeout of -1 waits forever. The duplicate check and the insert share one writer
			// lock, so two threads cannot both pass the check with the same id.
			_rwLock.AcquireWriterLock(-1);
			try
			{			   
				if(_sockets.ContainsKey(item.SocketID))
				{
					// Thrown inside the try block, so the finally block still releases the writer
					// lock.
					throw new DuplicateSocketIDException(item.SocketID);
				}
				_sockets.Add(item.SocketID, item);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Clears the table.  This should not normally be used as sockets should disconnect with
		/// socketmanagers when mapped to them or removed from tables to close normally.
		/// </summary>
		public void Clear()
		{
			// Only the references are dropped. The sockets are neither closed nor disposed.
			_rwLock.AcquireWriterLock(-1);
			try
			{
				_sockets.Clear();
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Provides a new XMPPSockets collection which holds a copy of the current
		/// state of the XMPPSockets hashtable member.
		/// </summary>
		public System.Object Clone()
		{
			// A reader lock is enough because only _sockets is read. The clone gets its own lock.
			_rwLock.AcquireReaderLock(-1);
			try 
			{
				XMPPSockets xmppSockets = new XMPPSockets();
				// The copied dictionary is a snapshot. Later adds or removes on either collection
				// do not affect the other. The clone is not shared yet, so its dictionary is
				// replaced without a lock.
				xmppSockets._sockets = new Dictionary<long,XMPPSocket>(_sockets);
				
				return xmppSockets;
			}
			finally 
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Tests if the socket is contained within the hashtable.
		/// </summary>
		/// <param name="item">
		/// The XMPPSocket from where the SocketID is extracted from and compared against.
		/// </param>
		/// <returns>
		/// True if the hashtable contains the socket.
		/// </returns>
		public bool Contains(XMPPSocket item)
		{
			return Contains(item.SocketID);
		}

		/// <summary>
		/// Tests if the socket is contained within the hashtable.
		/// </summary>
		/// <param name="socketID">
		/// The ID of the socket to be compared with.
		/// </param>
		/// <returns>
		/// True if the hashtable contains the socket.
		/// </returns>
		public bool Contains(long socketID)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{				
				return _sockets.ContainsKey(socketID);
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		#region IDisposable Methods (as required)
		/// <summary>
		/// Implements the base class's method.  Performs object disposal.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Overrides base class' Dispose(bool) method.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(Boolean disposing)
		{
			// Unlocked first check to skip locking once disposed. It is checked again under the
			// writer lock so that two concurrent Dispose calls agree.
			if (!_disposed)
			{
				_rwLock.AcquireWriterLock(-1);
				try
				{
					if(!_disposed)
					{
						// Remove reads this flag to return null without waiting for the lock. The
						// dictionary itself is left as it is.
						_disposedInProgress = true;
					}

					// Set this object to disposed at the end.
					_disposed = true;
				}
				catch
				{
					// Opportunity for logging and cleanup.
				}
				finally
				{
					_rwLock.ReleaseWriterLock();
				}
			}
		}
		/// <summary>
		/// Destructor!
		/// </summary>
		~XMPPSockets()
		{
			this.Dispose(false);
		}

		#endregion IDisposable Methods (as required)

		#region GetAllValues 

		/// <summary>
		/// Provides a new list which represents the current state of the XMPPSockets hashtable.
		/// </summary>
		/// <returns>
		/// A list of all objects within this hashtable.
		/// </returns>
		public List<XMPPSocket> GetAllValues()
		{
			_rwLock.AcquireReaderLock(-1);
			try 
			{
				// The list is a snapshot, so callers can iterate it without holding the lock while
				// other threads add or remove.
				return new List<XMPPSocket>(_sockets.Values);
			}
			finally 
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		#endregion

		/// <summary>
		/// Returns whether or not the socketId given is valid for writing.
		/// </summary>
		/// <param name="socketId">
		/// The socket id to check for.
		/// </param>
		/// <returns>
		/// True if the socket id is valid.
		/// </returns>
		public bool IsSocketIDValidForWriting(long socketId)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				// An unknown id gives false rather than throwing. The lock guards only the
				// dictionary, not the socket's Active state.
				if (_sockets.ContainsKey(socketId))
				{
				    return _sockets[socketId].Active;
				}
				return false;
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Removes a socket from the collection.
		/// </summary>
		/// <param name="item">
		/// The socket to be removed.
		/// </param>
		/// <returns>
		/// The Socket removed.  Null if none found or disposed.
		/// </returns>
		public XMPPSocket Remove(XMPPSocket item)
		{
			return Remove(item.SocketID);
		}

		/// <summary>
		/// Removes a socket from the collection.
		/// </summary>
		/// <param name="socketID">
		/// The ID of the socket to remove
		/// </param>
		/// <returns>
		/// The socket removed.  Null if none found or disposed.
		/// </returns>
		public XMPPSocket Remove(long socketID)
		{
			// Prematurely avoid locking on remove
			if(_disposed || _disposedInProgress)
			{
				// After disposal, Remove always returns null, even for an id that is still in the
				// table.
				return null;
			}

			// The flags are checked again after the lock is acquired because Dispose may have run
			// while this thread waited.
			_rwLock.AcquireWriterLock(-1);
			try
			{
				// Check if disposed again, as it was likely disposed while waiting for the
				// lock.
				if (_disposed || _disposedInProgress)
				{
					return null;
				}

				XMPPSocket sckt;
				if(_sockets.ContainsKey(socketID))
				{
					sckt = _sockets[socketID];

					_sockets.Remove(socketID);

					return sckt;		
				}
				return null;
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}			
		}

		/// <summary>
		/// Removes a socket from the hashtable.
		/// </summary>
		/// <param name="sckt"></param>
		public void RemoveIfExists(XMPPSocket sckt)
		{
			// Cheap check to not lock if obvious mis-use of functionality.
			if(sckt == null)
			{
				throw new ArgumentNullException("sckt");
			}

			_rwLock.AcquireWriterLock(-1);
			try
			{
				// Dictionary.Remove returns false for a missing id, so no exception is thrown.
				// Unlike Remove, this ignores the disposed flags.
				_sockets.Remove(sckt.SocketID);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		#region Public Properties

		/// <summary>
		/// The number of sockets contained within this collection.
		/// </summary>
		public int Count
		{
			get
			{
				_rwLock.AcquireReaderLock(-1);
				try
				{
					return _sockets.Count;
				}
				finally
				{
					_rwLock.ReleaseReaderLock();
				}
			}
		}


		/// <summary>
		/// The index or array [] access of this collection.
		/// </summary>
		public XMPPSocket this[long socketID]
		{
			get
			{
				_rwLock.AcquireReaderLock(-1);
				try
				{
					XMPPSocket socket;
				    // A missing id returns null instead of throwing KeyNotFoundException.
				    if(_sockets.TryGetValue(socketID, out socket))
					{
						return socket;
					}
					return null;
				}
				finally
				{
					_rwLock.ReleaseReaderLock();
				}
			}
			set
			{
				_rwLock.AcquireWriterLock(-1);
				try
				{
					// The setter inserts or overwrites without the -1 and duplicate checks that
					// Add makes.
					_sockets[socketID] = value;
				}
				finally
				{
					_rwLock.ReleaseWriterLock();
				}
			}
		}

		#endregion Public Properties

	} // End Class

}// End Namespace
