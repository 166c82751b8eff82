using System;
using System.DirectoryServices;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices
{
	/// <summary>
	/// Extension of the ObjectPool class providing a type safe
	/// interface for the threadsafe pooling of DirectoryEntry objects.
	/// </summary>
	[Traceable(TraceLevel.Error)]
	public class DirectoryEntryPool:ObjectPoolBase, IDisposable
	{
		/// <summary>
		/// True when the instance has failed over to secondary server
		/// </summary>
		private volatile bool _failover = false;

		/// <summary>
		/// connection options
		/// </summary>
		private DirectoryConnectionOptions _primaryConnectionOptions;

		/// <summary>
		/// Options for connection to the failover server
		/// </summary>
		private DirectoryConnectionOptions _failoverConnectionOptions;
		
		/// <summary>
		/// true when connections will be pooled
		/// </summary>
		private bool _pooling;

		///<summary>
		/// DirectoryEntryPool constructor overload. Pools DirectoryEntry instances.
		///</summary>
		public DirectoryEntryPool(
			DirectoryConnectionOptions primaryConnectionOptions, 
			DirectoryConnectionOptions failoverConnectionOptions,
			bool pooling)
		{
			// Initialize is called only after the options and the pooling flag are set.
			// GetObjectInstance reads ActiveConnectionOptions, so creating an instance any earlier
			// would bind with null options.
			PrimaryConnectionOptions = primaryConnectionOptions;
			FailoverConnectionOptions = failoverConnectionOptions;
			Pooling = pooling;
			Initialize(1,1,false);
		}

		#region "Properties"

		/// <summary>
		/// The connection options currently in use: the failover options when failed over
		/// and available, the primary options otherwise.
		/// </summary>
		public DirectoryConnectionOptions ActiveConnectionOptions
		{
			// When failed over and no failover options were supplied, this falls back to the
			// primary options. A toggle to failover then retries the same server instead of
			// dereferencing null.
			get {return this._failover ? FailoverConnectionOptions ?? PrimaryConnectionOptions : PrimaryConnectionOptions;}
		}

		/// <summary>
		/// Set to false to not pool objects.  True otherwise.
		/// </summary>
		public bool Pooling
		{
			get{ return _pooling; }
			set{ _pooling=value; }
		}

		/// <summary>
		/// LDAP url for the currently active connection options
		/// </summary>
		public string ActiveLdapUrl
		{
			get { return ActiveConnectionOptions.LdapUrl; }
		}
		
		/// <summary>
		/// Rooted LDAP url for the currently active connection options
		/// </summary>
		public string ActiveLdapUrlWithDn
		{
			get { return ActiveConnectionOptions.LdapUrlWithDn; }
		}

		/// <summary>
		/// Get/Set proper casing accessor
		/// </summary>
		public DirectoryConnectionOptions PrimaryConnectionOptions
		{
			get {return this._primaryConnectionOptions;}
			set {this._primaryConnectionOptions=value;}
		}
		
		/// <summary>
		/// Get/Set proper casing accessor
		/// </summary>
		public DirectoryConnectionOptions FailoverConnectionOptions
		{
			get {return this._failoverConnectionOptions;}
			set {this._failoverConnectionOptions=value;}
		}
		#endregion        

		#region "Protected Methods"
		/// <summary>
		/// This method returns a new instance of the primary 
		/// DirectoryEntry object for connection to the directory service.
		/// </summary>
		protected override object GetObjectInstance()
		{
			// New pooled instances bind to the root DN of whichever server is currently active.
			// After a toggle, fresh instances go to the other server.
			return this.GetEntryByDN(ActiveConnectionOptions.RootDn);
		}

		#endregion

		#region "Public Methods"
		/// <summary>
		/// Check out a node for the primary connection
		/// </summary>
		/// <returns>A Node object for the primary connection node.</returns>
		public DirectoryEntry CheckOut()
		{
			// A pooled entry keeps its old DN, so the DN is overwritten on every checkout before
			// the entry is validated.
			var entry=(DirectoryEntry)CheckOutObject();
			entry.Dn=ActiveConnectionOptions.RootDn;
			// ValidateEntry may hand back a different, newly bound entry in place of the pooled
			// one. Callers must check in the returned object, not the one they expected.
			return this.ValidateEntry(entry, entry.Dn);            
		}

		/// <summary>
		/// Check out a node by distinguished name
		/// </summary>
		/// <returns>A Node object for the primary connection node.</returns>
		public DirectoryEntry CheckOut(string dn)
		{
			var entry=(DirectoryEntry)CheckOutObject();
			// The DN is set before validation so that an entry which is still bound is returned
			// already pointed at the requested node.
			entry.Dn=dn;
			return this.ValidateEntry(entry, dn);
		}

		/// <summary>
		/// Releases a directory entry
		/// </summary>
		/// <param name="entry">Entry to release</param>
		public void CheckIn(DirectoryEntry entry)
		{
			// With pooling off, the entry is disposed instead of returned to the pool, so each
			// checkout ends up creating a new bind.
			if (Pooling)
			{
				this.CheckInObject(entry);
			}
			else
			{
				entry.Dispose();
			}

		}

		/// <summary>
		/// Removes all objects in the internal queue
		/// </summary>
		public void Clear()
		{
			// This runs under SyncRoot so that no checkout or checkin can touch the queue while it
			// is being drained.
			lock(this.SyncRoot)
			{
				while(this.InnerQueue.Count>0)
				{
					try
					{
						// Entries that are not DirectoryEntry are dequeued and dropped without
						// being disposed.
						var node=this.InnerQueue.Dequeue() as DirectoryEntry;
						if(node!=null)
						{
							// A failing Dispose is swallowed so that one broken connection cannot
							// stop the rest of the queue from being emptied.
							node.Dispose();
						}
					}
					catch
					{
					}
				}
			}
		}
		#endregion

		#region "Private Methods"

		/// <summary>
		/// Validates a connection.  
		/// If the connection is okay, returns as is.  
		/// Otherwise, a new directory entry is returned.
		/// </summary>
		/// <param name="entry">DirectoryEntry to validate </param>
		/// <param name="distinguishedName">Distinguished name of the entry.</param>
		/// <returns>Valid DirectoryEntry</returns>
		private DirectoryEntry ValidateEntry(DirectoryEntry entry,  string distinguishedName)
		{
			// Only an entry that is null, disconnected or unbound is replaced. The replacement
			// binds to the same DN and may toggle failover as a side effect.
			if(!IsValidEntry(entry))
			{
				entry=this.GetEntryByDN(distinguishedName);
			}

			return entry;
		}

		/// <summary>
		/// Gets a node by distinguished name. As a side effect, it toggles failover 
		/// state when needed. It only tries the primary and failover servers and
		/// does it only once.
		/// </summary>
		private DirectoryEntry GetEntryByDN(string distinguishedName)
		{
			return this.GetEntryByDN(distinguishedName, false);
		}

		/// <summary>
		///  See GetEntryByDN(string distinguishedName)
		/// </summary>
		/// <param name="distinguishedName">Distinguished name of the entry.</param>
		/// <param name="recursed">True when called after a failover toggle.</param>
		private DirectoryEntry GetEntryByDN(string distinguishedName, bool recursed)
		{
			DirectoryEntry entry=null;
			var failoverAtStart=this._failover;
			// The loop runs from 0 through maxRetries inclusive, so with maxRetries = 3 there are
			// 4 bind attempts. Only the exception from the last attempt escapes to the outer
			// catch.
			var maxRetries=3;

			try
			{
				for(var i=0; i<=maxRetries; ++i)
				{
					try
					{
						// ActiveConnectionOptions is read fresh on each attempt, so a toggle made
						// by another thread takes effect during this loop.
						entry=new DirectoryEntry(ActiveConnectionOptions,distinguishedName);
						if(!this.IsValidEntry(entry))
						{
							// A bind that yields an unconnected or unbound entry is turned into an
							// exception so that it counts as a failed attempt, the same as a
							// thrown error.
							throw new ApplicationException();
						}
						// Leaves the loop on the first valid bind. Earlier failed entries are
						// reassigned and never disposed here.
						break;
					}
					catch when(i<maxRetries)
					{}
				}
			}
			catch(Exception ex)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceWarning("LDAP Binding", _myType ,"Error retrieving root entry information. {0}",ex);
				}

				try
				{
					// Disposing is wrapped because the entry may be null or half built after a
					// failed bind.
					entry.Dispose();
				}
				catch
				{
				}

				// rethrow if recursing
				if(recursed) throw;
				// toggle fail over
				this._failover=!failoverAtStart;
				// clear pool
				this.Clear();
				// trace
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError("LDAP Binding", _myType, "Error binding to root entry. Trying another server. {0}", ex);
				}

				// This is a single retry against the other server, made with recursed = true. If
				// that also fails, the exception propagates and failover stays toggled.
				entry=this.GetEntryByDN(distinguishedName, true);
			}

			return entry;
		}

		/// <summary>
		/// Makes sure that a directory entry is bound
		/// </summary>
		private bool IsValidEntry(DirectoryEntry entry)
		{
			// An entry is usable only when it has a connection that is both connected and bound.
			// Any null along the chain counts as invalid.
			if(entry==null || entry.Connection==null || !entry.Connection.Connected || !entry.Connection.Bound)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// This is the type passed to the trace calls as their source.
		/// </summary>
		private static Type _myType= typeof(DirectoryEntryPool);
		#endregion
        
	}
}
