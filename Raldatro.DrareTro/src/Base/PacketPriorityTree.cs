using System;
using System.Collections;
using System.Xml;
using System.Threading;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for PacketPriorityTree.
	/// </summary>
	public class PacketPriorityTree: Hashtable
	{
		#region Private Member Variables

		/// <summary>
		/// Root packets are tried first when matching. The hashtable maps each parent packet to an
		/// array of its child packets.
		/// </summary>
		private Packets	_rootPackets		= new Packets();
		private	bool	_hasRoot			= false;
		private ReaderWriterLock	_rwLock	= new ReaderWriterLock();

		#endregion

		#region Properties

		public bool HasRootPackets { get { return _hasRoot; } }

		#endregion

		#region Methods and Logic

		/// <summary>
		/// Appends childPacket to the parent's child array, and a parent with no entry gets a
		/// one-element array. Duplicates are not checked, so adding the same pair twice lists the
		/// child twice.
		/// </summary>
		public void AddRelationship( Packet parentPacket, Packet childPacket )
		{
			Packet[]	children		= new Packet[1];

			if ( !this.ContainsKey( parentPacket ) )
			{
				// OK, so no parent, so this just becomes the first...
				children[0]	= childPacket;

				this._rwLock.AcquireWriterLock(-1);
				try 
				{
					Add( parentPacket, children );
				} 
				finally 
				{
					this._rwLock.ReleaseWriterLock();
				}
			}
			else
			{
				this._rwLock.AcquireWriterLock(-1);
				try 
				{
					// We have at least one child here...
					children = (Packet[]) this[parentPacket];

					// Re-size the array for a new child...
					// First, get the current index of the new child we are about to add FIRST...
					int		newChildIndex	= children.GetUpperBound(0) + 1;

					// save the array of children off into a temporary array...
					Packet[]	childTempArr	= new Packet[children.Length + 1];
					// With 2 existing children, newChildIndex is 2 and the final array has length
					// 3, so the new child lands at index 2, after all earlier children.
					System.Array.Copy( children, 0, childTempArr, 0, children.Length );

					// Now re-size the children array...
					children	= new Packet[newChildIndex + 1];

					// Copy em' over...
					System.Array.Copy( childTempArr, 0, children, 0, childTempArr.Length );

					// Release this (Maybe Garbage Collector will do this anyway?)
					childTempArr	= null;

					// now add the new child packet...
					children[newChildIndex]	= childPacket;

					// Re-jigger the hashtable...
					this[parentPacket]	= children;
				}
				finally
				{
					this._rwLock.ReleaseWriterLock();
				}
			}
		}

		/// <summary>
		/// Roots are kept in insertion order, which is the order the matching methods walk them.
		/// </summary>
		public void	AddRoot( Packet rootPacket )
		{
			this._rwLock.AcquireWriterLock(-1);
			try 
			{
				this._rootPackets.Add( rootPacket );
				this._hasRoot	= true;
			} 
			finally 
			{
				this._rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Roots, the parent-to-children map and the root flag are cleared under one writer lock,
		/// so a reader never sees a partly cleared tree.
		/// </summary>
		public override	void Clear()
		{
			this._rwLock.AcquireWriterLock(-1);
			try 
			{
				this._rootPackets.Clear();
				base.Clear();
				this._hasRoot	= false;
			} 
			finally 
			{
				this._rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Search order is roots, then parents, then children. The first packet whose runtime type
		/// is exactly packetType wins, so a subclass does not match. Returns null when nothing
		/// matches.
		/// </summary>
		public Packet FindPacketByType( System.Type packetType )
		{
			Packet	foundPacket	= null;

			_rwLock.AcquireReaderLock(-1);
			try 
			{
				// Search the root packets first...
				if ( this._rootPackets != null && this._rootPackets.Count > 0 )
				{
					foreach ( Packet p in this._rootPackets )
					{
						if ( p.GetType() == packetType )
						{
							foundPacket	= p;
							// Returning inside the try still runs the finally block, so the reader
							// lock is released on every path.
							return foundPacket;
						}
					}
				}

				// Search the packets as keys first...
				foreach ( Packet p in Keys )
				{
					if ( p.GetType() == packetType )
					{
						foundPacket	= p;
						return foundPacket;
					}
				}

				// Then the packets as values...
				foreach ( Packet[] pArr in Values )
				{
					// Null check *is* warranted here, as the storage of any "end point"
					// keys are stored in the hash table
					// as keys with a null value.
					if ( pArr != null && pArr.Length > 0 )
					{
						foreach ( Packet p in pArr )
						{
							if ( p.GetType() == packetType )
							{
								foundPacket	= p;
								return foundPacket;
							}
						}
					}
				}
			}
			finally
			{
				this._rwLock.ReleaseReaderLock();
			}

			return foundPacket;
		}

		#endregion

		#region Low-Level Methods...

		/// <summary>
		/// Depth-first walk. A packet's children are tried only when the packet itself matches. The
		/// deepest match is kept, and because the depth test is strict, the first packet found at a
		/// given depth stays.
		/// </summary>
		private void MatchPacket( XmlDocument XML, Packet parentPacket, ref int currentDepth, ref int lastMatchingDepth, ref Packet lastMatchingPacket )
		{
			// Never ever ever forget to switch this back off!
			currentDepth += 1;	// Increment depth...

			// See if the parent packet matches...
			if ( parentPacket.MatchesXML( XML ) )
			{
				// See if the current depth matches...
				if ( currentDepth > lastMatchingDepth )
				{
					lastMatchingPacket	= parentPacket;
					lastMatchingDepth	= currentDepth;
				}

				// See if there are child packets for this packet...
				if ( this.ContainsKey( parentPacket ) )
				{
					// We do have child packets...
					Packet[]	children	= null;

					children	= (Packet[]) this[parentPacket];

					foreach ( Packet childPacket in children )
					{
						// call ourself here...
						MatchPacket( XML, childPacket, ref currentDepth, ref lastMatchingDepth, ref lastMatchingPacket );
					}
				}
			}

			// Never ever ever forget to switch this back off!
			currentDepth -= 1;	// Decrement depth...
		}

		private void MatchPacketToResponse( XmlDocument responseXML, Packet parentPacket, ref int currentDepth, ref int lastMatchingDepth, ref Packet lastMatchingPacket )
		{
			// Never ever ever forget to switch this back off!
			currentDepth += 1;	// Increment depth...

			// See if the parent packet matches...
			if ( parentPacket.ResponseMatchesXML( responseXML ) )
			{
				// See if the current depth matches...
				if ( currentDepth > lastMatchingDepth )
				{
					lastMatchingPacket	= parentPacket;
					lastMatchingDepth	= currentDepth;
				}

				// See if there are child packets for this packet...
				if ( this.ContainsKey( parentPacket ) )
				{
					// We do have child packets...
					Packet[]	children	= null;

					children	= (Packet[]) this[parentPacket];

					Packet	childPacket	= null;
					foreach ( object child in children )
					{
						// call ourself here...
						childPacket	= (Packet) child;
						MatchPacketToResponse( responseXML, childPacket, ref currentDepth, ref lastMatchingDepth, ref lastMatchingPacket );
					}
				}
			}

			// Never ever ever forget to switch this back off!
			currentDepth -= 1;	// Decrement depth...
		}

		#endregion

		#region Callable MatchPacketToXML(...) method

		/// <summary>
		/// Returns true with matchingPacket set to the deepest match. Depth starts at 0, so any
		/// match leaves lastMatchingDepth at 1 or more. matchingPacket is left unchanged when
		/// nothing matches.
		/// </summary>
		public bool MatchPacketToXML( XmlDocument XML, ref Packet matchingPacket )
		{
			bool	foundMatchingPacket	= false;

			this._rwLock.AcquireReaderLock(-1);
			try 
			{
				int			lastMatchingDepth	= 0;
				Packet		lastMatchingPacket	= null;

				int			currentDepth		= 0;
				foreach( Packet p in this._rootPackets )
				{
					MatchPacket( XML, p, ref currentDepth, ref lastMatchingDepth, ref lastMatchingPacket );
					// lastMatchingDepth carries over from one root to the next, so a later root
					// replaces an earlier match only when it matches at a greater depth.
					if ( lastMatchingDepth > 0 )
					{
						foundMatchingPacket	= true;
						matchingPacket		= lastMatchingPacket;
					}
					else
					{
						foundMatchingPacket	= false;
					}
				}
			} 
			finally 
			{
				this._rwLock.ReleaseReaderLock();
			}

			return foundMatchingPacket;
		}

		/// <summary>
		/// Both branches of the loop break, so only the first root is tried.
		/// </summary>
		public bool MatchPacketToXMLResponse( XmlDocument responseXML, ref Packet matchingPacket )
		{
			bool	foundMatchingPacket	= false;

			this._rwLock.AcquireReaderLock(-1);
			try 
			{
				int		lastMatchingDepth	= 0;
				Packet	lastMatchingPacket	= null;

				int		currentDepth		= 0;
				foreach( Packet p in this._rootPackets )
				{
					MatchPacketToResponse( responseXML, p, ref currentDepth, ref lastMatchingDepth, ref lastMatchingPacket );
					if ( lastMatchingDepth > 0 )
					{
						matchingPacket		= lastMatchingPacket;
						foundMatchingPacket	= true;
						break;
					}
					else
					{
						foundMatchingPacket	= false;
						break;
					}
				}
			} 
			finally 
			{
				this._rwLock.ReleaseReaderLock();
			}

			return foundMatchingPacket;
		}

		#endregion
	}
}
