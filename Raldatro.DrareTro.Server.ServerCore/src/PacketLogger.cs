/*
 * Decides whether a server packet should go to the packet log, and writes it there.
 * ShouldLogPacket first checks the domain of the To or From address against the configuration of
 * its root domain, then checks the sender's JID against that root domain's logging policies. Both
 * answers are memoized per packet type in two static caches that share one reader-writer lock, and
 * they stay cached until an Invalidate method clears them. LogPacket turns the packet type into a
 * log type, writes a row through PacketLogging and then archives the packet. Four static events
 * let handlers force logging, cancel a write, or observe the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.Threading;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore {
	[Traceable( TraceLevel.Warning )]
	public class PacketLogger {
		/// <summary>
		/// These policy names are checked with CanUserPerformPolicy in
		/// IsPacketLoggingEnabledForUserJID, and a user holding the disable policy is never logged,
		/// even if the user also holds the enable policy.
		/// </summary>
		public const string POLICY_DISABLE_LOGGING = "DisableLogging";
		public const string POLICY_ENABLE_LOGGING = "EnableLogging";

		/// <summary>
		/// Outer key is the packet type and inner key is the server part of a JID (domain.Server).
		/// It is filled lazily by IsPacketLoggingEnabledForDomain or directly by SetDomainSetting.
		/// </summary>
		private static Dictionary<Packet.TypeOfPacketEnum, Dictionary<String, bool>> _domainCache = new Dictionary<Packet.TypeOfPacketEnum, Dictionary<string, bool>>();
		/// <summary>
		/// Same layout as the domain cache but keyed by full JID, so one user can have a separate
		/// entry under each packet type.
		/// </summary>
		private static Dictionary<Packet.TypeOfPacketEnum, Dictionary<JabberID, bool>> _jidCache = new Dictionary<Packet.TypeOfPacketEnum, Dictionary<JabberID, bool>>();

		/// <summary>
		/// Guards both caches. Every acquire passes -1, which waits with no timeout.
		/// </summary>
		private static System.Threading.ReaderWriterLock _lock = new System.Threading.ReaderWriterLock();

		private static Type _myType = typeof( PacketLogger );

		public delegate void OnAfterLogPacketEventHandler(PacketTransaction pt, bool wasLogged);

		public delegate void OnAfterShouldLogPacketEventHandler(PacketTransaction pt, SessionManager sm, bool shouldLog);

		public delegate void OnBeforeLogPacketEventHandler(PacketTransaction pt, ref bool cancel);

		public delegate void OnBeforeShouldLogPacketEventHandler(PacketTransaction pt, SessionManager sm, ref bool shouldLog);

		private static OnBeforeLogPacketEventHandler _onBeforeLogPacket;
		/// <summary>
		/// The Synchronized add and remove accessors lock on the type, so concurrent subscriptions
		/// do not lose handlers. Raising the event reads the field without that lock.
		/// </summary>
		public static event OnBeforeLogPacketEventHandler OnBeforeLogPacket
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { _onBeforeLogPacket += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { _onBeforeLogPacket -= value; }
		}

		private static OnAfterLogPacketEventHandler _onAfterLogPacket;
		public static event OnAfterLogPacketEventHandler OnAfterLogPacket
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { _onAfterLogPacket += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { _onAfterLogPacket -= value; }
		}

		private static OnBeforeShouldLogPacketEventHandler _onBeforeShouldLogPacket;
		public static event OnBeforeShouldLogPacketEventHandler OnBeforeShouldLogPacket
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { _onBeforeShouldLogPacket += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { _onBeforeShouldLogPacket -= value; }
		}

		private static OnAfterShouldLogPacketEventHandler _onAfterShouldLogPacket;
		public static event OnAfterShouldLogPacketEventHandler OnAfterShouldLogPacket
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { _onAfterShouldLogPacket += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { _onAfterShouldLogPacket -= value; }
		}

		/// <summary>
		/// Clears all domain answers, including values stored through SetDomainSetting, so the next
		/// lookup reads the configuration again.
		/// </summary>
		public static void InvalidateDomainSettingsCache() {
			_lock.AcquireWriterLock( -1 );
			try {
				_domainCache.Clear();
			}
			finally {
				_lock.ReleaseWriterLock();
			}
		}

		public static void InvalidateJIDSettingsCache() {
			_lock.AcquireWriterLock( -1 );
			try {
				_jidCache.Clear();
			}
			finally {
				_lock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Removes this JID from the dictionary of every packet type and leaves other JIDs cached.
		/// </summary>
		public static void InvalidateJIDSettingsCache( JabberID jid ) {
			_lock.AcquireWriterLock( -1 );
			try {
				foreach( Dictionary<JabberID, bool> d in _jidCache.Values ) {
					d.Remove( jid );
				}
			}
			finally {
				_lock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Inserts or overwrites one answer and creates the inner dictionary the first time a
		/// packet type is seen. The value is treated exactly like a computed one, so an
		/// invalidation discards it.
		/// </summary>
		public static void SetDomainSetting( string domain, Packet.TypeOfPacketEnum packetType, bool enabled ) {
			_lock.AcquireWriterLock( -1 );
			try {
				Dictionary<string, bool> d;
				if( _domainCache.TryGetValue( packetType, out d ) ) {
					d[domain] = enabled;
				}
				else {
					d = new Dictionary<string, bool>();
					d.Add( domain, enabled );
					_domainCache.Add( packetType, d );
				}
			}
			finally {
				_lock.ReleaseWriterLock();
			}
		}

		public static void SetJIDSetting( JabberID jid, Packet.TypeOfPacketEnum packetType, bool enabled ) {
			_lock.AcquireWriterLock( -1 );
			try {
				Dictionary<JabberID, bool> d;
				if( _jidCache.TryGetValue( packetType, out d ) ) {
					d[jid] = enabled;
				}
				else {
					d = new Dictionary<JabberID, bool>();
					d.Add( jid, enabled );
					_jidCache.Add( packetType, d );
				}
			}
			finally {
				_lock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// The after-handlers run from the finally block even when a before-handler cancels or the
		/// write throws. In both of those cases they receive wasLogged false. Exceptions are
		/// swallowed and traced only when tracing is enabled.
		/// </summary>
		public static void LogPacket( PacketTransaction pt, SessionManager sm ) {
			bool cancel = false;
			if( _onBeforeLogPacket != null ) {
				_onBeforeLogPacket(pt, ref cancel);
			}
			// After-handlers receive whether the packet was written to the packet log.
			bool wasLogged = false;
			try {
				if( cancel ) {
					return;
				}
				Packet p = pt.Packet;
				// Only IQ, Message and Presence packets are written; any other type maps to Other
				// and is skipped without an error.
				Data.PacketLogging.PacketTypeEnum pType = Data.PacketLogging.PacketTypeEnum.Other;
				switch( p.TypeOfPacket ) {
					case Packet.TypeOfPacketEnum.IQ:
						pType = Data.PacketLogging.PacketTypeEnum.IQ;
						break;
					case Packet.TypeOfPacketEnum.Message:
						pType = Data.PacketLogging.PacketTypeEnum.Message;
						break;
					case Packet.TypeOfPacketEnum.Presence:
						pType = Data.PacketLogging.PacketTypeEnum.Presence;
						break;
					default:
						pType = Data.PacketLogging.PacketTypeEnum.Other;
						break;
				}

				if( pType != Data.PacketLogging.PacketTypeEnum.Other ) {
					// The packet log (TBL_PACKET_LOGGING), which the admin gateway's history command searches,
					// is written before the archive, so a failing archive does not keep it from being written.
					string xml = p.GetXML();
					// The thread value is passed only for message packets and is null for every
					// other type.
					MessagePacket mp = p as MessagePacket;
					Data.PacketLogging.CreatePacketLogging( (int)pType, mp == null ? null : mp.Thread, p.From.ToString(), p.From.Server, p.From.UserName, p.From.Resource,
						p.To.ToString(), p.To.Server, p.To.UserName, p.To.Resource, DateTime.Now, xml.Length, xml );
					// This is set before archiving, so if Archive throws, the after-handlers still
					// learn that the log row exists.
					wasLogged = true;
					PacketArchiveManager.Archive(p);
				}
			}
			catch( Exception exx ) {
				if( WTrace.TraceEnabled ) {
					WTrace.TraceVerbose("Logging Exception", _myType, "Error logging packet {0}: {1}", pt.Packet, exx);
				}
			}
			finally {
				if( _onAfterLogPacket != null ) {
					_onAfterLogPacket(pt, wasLogged);
				}
			}
		}

		/// <summary>
		/// A before-handler can force a true result but cannot force false, because false is the
		/// starting value and the checks run anyway. If a check throws, the method returns false,
		/// but the after-handler sees whatever shouldLog held when the exception was thrown.
		/// </summary>
		public static bool ShouldLogPacket( PacketTransaction pt, SessionManager sm ) {
			bool shouldLog = false;
			if( _onBeforeShouldLogPacket != null ) {
				_onBeforeShouldLogPacket( pt, sm, ref shouldLog );
			}
			try {
				if( shouldLog ) {
					return true;
				}
				Packet p = pt.Packet;
				
				// If either the to or the from address are being logged, then continue on to determining whether the JID may pass
				shouldLog = IsPacketLoggingEnabledForDomain( p.To, p.TypeOfPacket, sm ) || IsPacketLoggingEnabledForDomain( p.From, p.TypeOfPacket, sm );
				
				// We need to validate that the user's jid is allowed to log packets from the appropriate domain 
				shouldLog = shouldLog && IsPacketLoggingEnabledForUserJID( p.From, p.TypeOfPacket, sm );
				// Example: To is in a logged domain and From is a root-domain user holding
				// DisableLogging, so the domain check gives true, the JID check gives false, and
				// the result is false.
				return shouldLog;
			}
			catch( Exception exx ) {
				if( WTrace.TraceEnabled ) {
					WTrace.TraceVerbose("Logging Exception", _myType, "Error logging packet {0}: {1}", pt.Packet, exx);
				}
			}
			finally {
				if( _onAfterShouldLogPacket != null ) {
					_onAfterShouldLogPacket( pt, sm, shouldLog );
				}
			}
			// Reached only when a check threw an exception.
			return false;
		}

		/// <summary>
		/// The reader lock is released before a missing answer is computed, so two threads may
		/// compute the same JID at once. Because SetJIDSetting overwrites, the last store wins.
		/// </summary>
		public static bool IsPacketLoggingEnabledForUserJID( JabberID jid, Packet.TypeOfPacketEnum packetType, SessionManager sm ) {
			bool shouldLog = false;
			bool cacheFound = false;
			_lock.AcquireReaderLock( -1 );
			try {
				Dictionary<JabberID, bool> d;
				if( _jidCache.TryGetValue( packetType, out d ) ) {
					if( d.TryGetValue( jid, out shouldLog ) ) {
						cacheFound = true;
					}
				}
			}
			finally {
				_lock.ReleaseReaderLock();
			}
			if( !cacheFound ) {
				// Empty JIDs and JIDs outside a root domain are always logged. A root-domain user
				// is logged only with the enable policy: enable alone gives true, both policies
				// give false, and neither gives false.
				if( !jid.IsEmpty && sm.IsRootDomain( jid.Server ) ) {
					bool disabled = sm.CanUserPerformPolicy( jid.Server, POLICY_DISABLE_LOGGING, jid );
					bool enabled = sm.CanUserPerformPolicy( jid.Server, POLICY_ENABLE_LOGGING, jid );
					if( enabled ) {
						shouldLog = true;
					}
					if( disabled ) {
						// Overrides an explicitly enabled setting
						shouldLog = false;
					}
				}
				else {
					shouldLog = true;
				}
				SetJIDSetting( jid, packetType, shouldLog );
			}
			return shouldLog;
		}

		/// <summary>
		/// A null sm throws an exception. A null or empty domain, or a domain that is not
		/// supported, returns false without touching the cache.
		/// </summary>
		public static bool IsPacketLoggingEnabledForDomain( JabberID domain, Packet.TypeOfPacketEnum packetType, SessionManager sm ) {
			if( sm == null ) {
				throw new ArgumentNullException( "sm" );
			}
			if( domain == null || domain.IsEmpty ) {
				return false;
			}
			JabberID serverJID = domain.ServerJID;

			if( !sm.IsDomainSupported( serverJID.Server ) ) {
				// fail fast
				return false;
			}

			using( new ReaderLock( _lock ) ) {
				Dictionary<string, bool> d;
				bool shouldLog;
				if( _domainCache.TryGetValue( packetType, out d ) ) {
					if( d.TryGetValue( domain.Server, out shouldLog ) ) {
						return shouldLog;
					}
				}
			}
			// For a child domain, logging needs the root's flag for this packet type and also its
			// Components flag. A domain that is on the root's exclusion list is off for every
			// packet type.
			string rootDomain = sm.GetRootDomainName( serverJID.Server );
			bool isChildDomain = ( rootDomain != serverJID.Server );
			bool isEnabled = true;
			bool foundMatchingRootDomain = false;
			// Only the first configured domain whose server matches the root is used, and any
			// packet type other than IQ, Message or Presence gives false.
			foreach( DomainProperties dp in sm.Server.Configuration.Domains ) {
				if( dp.ServerDomainJID.Server.Equals( rootDomain ) ) {
					foundMatchingRootDomain = true;
					if( dp.PacketLogging.ContainsDomainExclusion( serverJID.Server ) ) {
						isEnabled = false;
						break;
					}

					switch( packetType ) {
						case Packet.TypeOfPacketEnum.IQ:
							isEnabled = dp.PacketLogging.IQ;
							break;
						case Packet.TypeOfPacketEnum.Message:
							isEnabled = dp.PacketLogging.Message;
							break;
						case Packet.TypeOfPacketEnum.Presence:
							isEnabled = dp.PacketLogging.Presence;
							break;
						default:
							isEnabled = false;
							break;
					}

					// Child domains (components) are only logged when component logging is enabled
					if( isChildDomain ) {
						if( !dp.PacketLogging.Components ) {
							isEnabled = false;
						}
					}
					break;
				}
			}
			// The exception skips the cache store, so every later call for this domain scans the
			// configuration again and throws again.
			if( !foundMatchingRootDomain ) {
				// shouldn't happen...
				throw new InvalidOperationException( String.Format( "Unable to find target root domain '{0}' on full domain '{1}'", rootDomain, domain.Server ) );
			}

			// The answer is stored under domain.Server, the same key that the cache lookup above
			// uses.
			SetDomainSetting( domain.Server, packetType, isEnabled );
			return isEnabled;
		}
	}
}
