/*
 * Tracks the two socket clients of a bytestream transfer, an initiator and a target, in a
 * ByteStreamInfo, and stores these in a dictionary keyed by a digest of the stream ID and both
 * JIDs. The target is set at construction and the initiator later through InitiatorStatus;
 * IsReadyToActivate reports whether both sides are connected, and only then should Activate join
 * them. ByteStreamInfoDictionary guards its operations with one shared SyncRoot lock and can find,
 * shut down and remove the entry that owns a given client.
 */
using System;
using System.Collections;

using Raldatro.Proxy.Server;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.FileTransferProxy
{
	public class ByteStreamInfo
	{
		private string _streamID = null;
		private ByteStreamStatus _initiator = null;
		private ByteStreamStatus _target = null;
		private string _hostHash = null;

		/// <summary>
		/// Only the target side exists at first, so IsReadyToActivate stays false until
		/// InitiatorStatus is assigned.
		/// </summary>
		public ByteStreamInfo(string hostHash, Raldatro.Proxy.Server.Socks.XMPPBytestreamsSocksClient target, ByteStreamStatusEnum status)
		{
			_hostHash = hostHash;
			_target = new ByteStreamStatus(target, status);
		}

		public bool IsReadyToActivate()
		{
			if (_initiator != null && _target != null)
			{
				if (_initiator.StreamStatus == ByteStreamStatusEnum.Connected && _target.StreamStatus == ByteStreamStatusEnum.Connected)
				{
					if (_initiator.StreamsClient != null && _target.StreamsClient != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Expects the state that IsReadyToActivate checks; a null InitiatorStatus or TargetStatus
		/// throws NullReferenceException here.
		/// </summary>
		public void Activate(Raldatro.DrareTro.Core.IQ.Bytestreams.ActivateBytestreamRequest req)
		{
			this.InitiatorStatus.EndpointJID = req.From;
			this.TargetStatus.EndpointJID = req.TargetJID;

			// The target client is handed to the initiator before the target reference is cleared,
			// because clearing it first would pass null.
			this.InitiatorStatus.StreamsClient.CompleteConnection(true, this.TargetStatus.StreamsClient);
			// Once cleared, ShutDown and FindByClientReference no longer reach the target client
			// through this entry.
			this.TargetStatus.StreamsClient = null;

			this.TargetStatus.StreamStatus = ByteStreamStatusEnum.Active;
			this.InitiatorStatus.StreamStatus = ByteStreamStatusEnum.Active;
		}

		/// <summary>
		/// Each side is disposed in its own try block, so an exception from one dispose does not
		/// stop the other.
		/// </summary>
		public void ShutDown()
		{
			try
			{
				if (_initiator != null && _initiator.StreamsClient != null)
				{
					_initiator.StreamsClient.Dispose();
				}
			}
			catch {}
			
			try
			{
				if (_target != null && _target.StreamsClient != null)
				{
					_target.StreamsClient.Dispose();
				}
			}
			catch {}
		}

		public string StreamID
		{
			get {return this._streamID;}
			set {this._streamID = value;}
		}

		public ByteStreamStatus InitiatorStatus
		{
			get {return this._initiator;}
			set {this._initiator = value;}
		}

		
		public ByteStreamStatus TargetStatus
		{
			get {return this._target;}
			set {this._target = value;}
		}

		public string Hash
		{
			get
			{
				return this._hostHash;
			}
			set
			{
				this._hostHash = value;
			}
		}


		/// <summary>
		/// Creates a new Host Hash given an initiator, target, and StreamId .. 
		/// 
		/// This will be used to identify incoming SocksIQ set messages.
		/// </summary>
		public static string CreateHostHash(Raldatro.DrareTro.Base.JabberID initiatorJID, Raldatro.DrareTro.Base.JabberID targetJID, string streamID, bool normalizeJIDs)
		{
			// The stream ID, initiator JID and target JID strings are joined in that order and
			// digested, so the same three values always give the same key.
			string hostHash = null;
			if (normalizeJIDs == true)
			{
				hostHash = streamID + initiatorJID.ToString() + targetJID.ToString();
			}
			else
			{
				hostHash = streamID + initiatorJID.ToString() + targetJID.ToString();
			}
			return Raldatro.DrareTro.Core.IQ.Auth.Digest.CreateDigest(hostHash);
		}

	}

	public class ByteStreamInfoDictionary : System.Collections.DictionaryBase
	{

		/// <summary>
		/// Scans every entry and returns the first whose initiator or target client equals the
		/// argument, testing the initiator first, or null. It takes no lock and relies on its
		/// caller holding SyncRoot.
		/// </summary>
		private ByteStreamInfo FindByClientReference(Raldatro.Proxy.Server.Client client)
		{
			foreach (ByteStreamInfo info in this.Values)
			{
				if (info.InitiatorStatus!= null && info.InitiatorStatus.StreamsClient != null && info.InitiatorStatus.StreamsClient.Equals(client))
				{
					return info;
				}
				else if (info.TargetStatus != null && info.TargetStatus.StreamsClient != null && info.TargetStatus.StreamsClient.Equals(client))
				{
					return info;
				}
			}
			return null;
		}


		public ICollection Values
		{
			get
			{
				return this.Dictionary.Values;
			}
		}

		public ICollection Keys
		{
			get
			{
				return this.Dictionary.Keys;
			}
		}

		/// <summary>
		/// Entries are keyed by Hash; the underlying Hashtable throws ArgumentException on a
		/// duplicate hash and ArgumentNullException on a null one.
		/// </summary>
		public void Add( ByteStreamInfo itm )
		{
			if( itm == null ) throw new ArgumentNullException( "itm" );
            lock (SyncRoot)
			    this.Dictionary.Add( itm.Hash, itm );
		}

		public void Remove( string key )
		{
			if( key == null ) throw new ArgumentNullException( "key" );
            lock (SyncRoot)
			    this.Dictionary.Remove( key );
		}

		public void FindShutdownAndRemoveIfExists(Raldatro.Proxy.Server.Client client)
		{
			// The lookup, shutdown and removal run under one lock, so no other locked operation on
			// this dictionary can change the entry between them.
			lock (this.SyncRoot)
			{
				ByteStreamInfo item = FindByClientReference(client);
				if (item == null)
				{
					return; 
				}
				else
				{
					item.ShutDown();
					this.Dictionary.Remove(item.Hash);
				}
			}
		}




		public void Remove( ByteStreamInfo itm )
		{
			if( itm == null ) throw new ArgumentNullException( "itm" );
            lock (SyncRoot)
			    this.Dictionary.Remove( itm.Hash );
		}

		public bool Contains( string key )
		{
			bool ret;
            lock (SyncRoot)
			    ret = this.Dictionary.Contains( key );
			return ret;
		}

		public bool Contains( ByteStreamInfo itm )
		{
			bool ret;
            lock (SyncRoot)
			    ret = this.Dictionary.Contains( itm.Hash );
			return ret;
		}

		/// <summary>
		/// One lock object guards every read and write here, and callers can lock it too to group
		/// several calls.
		/// </summary>
		public object SyncRoot = new object();
		public ByteStreamInfo this[ string key ]
		{
			get
			{
				// The underlying Hashtable returns null for a missing key, so an unknown key
				// yields null rather than an exception.
				if( key == null ) throw new ArgumentNullException( "key" );
				ByteStreamInfo itm;
                lock (SyncRoot)
				    itm = (ByteStreamInfo)this.Dictionary[ key ];
				return itm;
			}
			set
			{
				if( key == null ) throw new ArgumentNullException( "key" );
				if( value == null ) throw new ArgumentNullException( "value" );
                lock (SyncRoot)
				    this.Dictionary[ key ] = value;
			}
		}
	}




    /// <summary>
    /// A simple object used as a metadata tracker for client sockets tracked in byte stream transfers
    /// </summary>
	public class ByteStreamStatus
	{

		public ByteStreamStatus()
		{
		}

		public ByteStreamStatus(Raldatro.Proxy.Server.Socks.XMPPBytestreamsSocksClient client, ByteStreamStatusEnum status)
		{
			this._client = client;
			this._status = status;
		}

		private Raldatro.DrareTro.Base.JabberID _jid = null; 
		private Raldatro.Proxy.Server.Socks.XMPPBytestreamsSocksClient _client = null;
		/// <summary>
		/// A status built with the parameterless constructor starts as NotConnected with no client
		/// and no JID.
		/// </summary>
		private ByteStreamStatusEnum _status = ByteStreamStatusEnum.NotConnected;

		public Raldatro.Proxy.Server.Socks.XMPPBytestreamsSocksClient StreamsClient
		{
			get	{return this._client;}
			set {this._client = value;}
		}

		public ByteStreamStatusEnum StreamStatus
		{
			get {return this._status;}
			set {this._status = value;}
		}

		public Raldatro.DrareTro.Base.JabberID EndpointJID
		{
			get { return this._jid; }
			set { this._jid = value; }
		}
	}
}
