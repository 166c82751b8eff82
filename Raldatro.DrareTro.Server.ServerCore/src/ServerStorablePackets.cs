/*
 * Registry of packet types the server must store, keyed by exact Type with the type's short name
 * as value and guarded by a ReaderWriterLock. The constructor registers the message and
 * subscription and availability packet types; Add and Remove change the set at run time, and
 * MustStore answers whether a packet's type is in it.
 */
using System;
using System.Collections;
using System.Threading;
using Raldatro.Trace;

using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Base;


namespace Raldatro.DrareTro.Server.ServerCore
{
	[Traceable(TraceLevel.DEBUG)]
	public class ServerStorablePackets
	{
		private Hashtable _storablePackets = new Hashtable();
		private ReaderWriterLock _lock;

		public ServerStorablePackets()
		{
			_lock = new ReaderWriterLock();

			// hardcoding
			this.Add( typeof( MessagePacket ));
            this.Add( typeof( SubscribedResponse ));
            this.Add( typeof( SubscribeRequest ));
            this.Add( typeof( UnsubscribedResponse ));
            this.Add( typeof( UnsubscribeRequest ));
            this.Add( typeof( AvailableRequest ));
            this.Add( typeof( UnavailableRequest ));
		}

		/// <summary>
		/// Hashtable.Add throws ArgumentException for a type already registered, for example
		/// typeof(MessagePacket) added again after construction; the lock is still released.
		/// </summary>
		public void Add( Type t )
		{
			_lock.AcquireWriterLock( -1 );
			try 
			{
				_storablePackets.Add( t, t.Name );
			}
			finally 
			{
				_lock.ReleaseWriterLock();
			}
		}


		/// <summary>
		/// Returns a new list of type names, so callers can enumerate it without holding the lock.
		/// </summary>
		public System.Collections.ArrayList ReadOnlyItems()
		{
			_lock.AcquireWriterLock( -1 );
			try 
			{
				ArrayList ret = new ArrayList();
				foreach (String s in _storablePackets.Values)
				{
					ret.Add( s );
				}
				return ret;
			}
			finally 
			{
				_lock.ReleaseWriterLock();
			}
		}

		public void Remove( Type t )
		{
			_lock.AcquireWriterLock( -1 );
			try 
			{
				_storablePackets.Remove( t );
			}
			finally 
			{
				_lock.ReleaseWriterLock();
			}
		}

		public bool MustStore( Type t )
		{
			_lock.AcquireReaderLock( -1 );
			try 
			{
				return _storablePackets.ContainsKey( t );
			}
			finally 
			{
				_lock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Uses the packet's runtime type as an exact key, so a subclass of a registered packet
		/// type matches only if it is registered itself.
		/// </summary>
		public bool MustStore( Packet p )
		{
			return MustStore( p.GetType() );
		}
	}
}
