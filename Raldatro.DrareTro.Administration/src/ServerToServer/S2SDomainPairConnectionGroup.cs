/*
 * Represents one local/remote domain pair reported by the S2S admin gateway, and the connections
 * between them. GetDetails asks the gateway for discovery info on the group's node and rebuilds
 * the connection list from the data result items in the reply. It takes the group's state,
 * category and domains from each item, so the last item wins. Id, Reset and CanResetConnection go
 * through ConnectionManager, which can only be set from inside the assembly after construction.
 * Reset hands the group to the configuration manager's ResetConnection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using Raldatro.Net.Security;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Administration.ServerToServer
{
	public sealed class S2SDomainPairConnectionGroup
	{
		private Raldatro.DrareTro.Base.JabberID _gatewayJID;
		private Raldatro.DrareTro.Core.Session _xmppConnection;
		/// <summary>
		/// Matched with IsInstanceOfType, so DataResult subclasses among the reply's extensions are
		/// read as well.
		/// </summary>
		private static Type _resultFormType = typeof(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult);

		private string _discoNode;
		private S2SDomainPairConnectionGroupState _state;
		private S2SConnectionManager _s2sManager;
		private S2SConnectionCategory _category;
		private S2SDomainPair _domainPair;

		private List<S2SConnection> _connections = new List<S2SConnection>();

		/// <summary>
		/// Set false when GetDetails sends its request. It becomes true only when the reply was a
		/// DiscoveryInfoResponse, even if that reply held no data results.
		/// </summary>
		private bool _hasDetails;

		public S2SDomainPairConnectionGroup(string discoNode, JabberID gatewayJID, Session xmppConnection)
		{
			_discoNode = discoNode;
			_gatewayJID = gatewayJID;
			_xmppConnection = xmppConnection;
		}

		public S2SConnectionManager ConnectionManager
		{
			get
			{
				return _s2sManager;
			}
			internal set
			{
				_s2sManager = value;
			}
		}

		public string Id
		{
			get
			{
				if(_s2sManager == null)
					throw new InvalidOperationException("ConnectionManager was not set");

				// Joins the gateway and the domain pair text with "/"; throws instead when no
				// manager is set.
				return String.Concat(_s2sManager.Gateway.ToString(), "/", _domainPair.ToString());
			}
		}

		public bool CanResetConnection
		{
			get
			{
				// Without a manager, reset is reported as not allowed rather than throwing.
				return (_s2sManager == null)
					? false
					: _s2sManager.ConfigurationManager.CanResetConnections;
			}
		}
		
		public void Reset()
		{
			if(_s2sManager == null)
				throw new InvalidOperationException("ConnectionManager was not set");

			_s2sManager.ConfigurationManager.ResetConnection(this);
		}

		public void GetDetails()
		{
			// Both checks run before anything is sent, so a failed check leaves the earlier
			// details intact.
			if(_discoNode == null || _discoNode.Length == 0)
				throw new InvalidOperationException("DiscoNode is not set");

			if(_xmppConnection == null)
				throw new InvalidOperationException("Xmpp connection is not set");

			// A reply of any other type becomes null, which leaves the list empty and _hasDetails
			// false.
			DiscoveryInfoResponse infoPacket = _xmppConnection.Send(new DiscoveryInfoRequest(_gatewayJID, _discoNode)) as DiscoveryInfoResponse;

			// The list is cleared before parsing, but state, category and domain pair are not
			// reset, so a reply without usable items keeps their earlier values.
			_hasDetails = false;
			_connections.Clear();
            
			if(infoPacket != null)
			{
				foreach(PacketExtension b in infoPacket.Extensions)
				{
					if(!_resultFormType.IsInstanceOfType(b))
						continue;

					foreach (DataItem record in ((DataResult)b).Items)
					{
						// A form without connections reads as one item without fields; it adds nothing.
						if (FieldText(record, ConnectionInfoFields.LocalDomain) == null)
							continue;
						// Each item repeats the group's state, category and domains.
						_state = StateToEnum(record, ConnectionInfoFields.State, _state);
						// Missing or unrecognized state or category text keeps the value read so
						// far, because the current value is passed in as the default.
						_category = StateToEnum(record, ConnectionInfoFields.Category, _category);
						_domainPair = new S2SDomainPair(FieldText(record, ConnectionInfoFields.LocalDomain), FieldText(record, ConnectionInfoFields.RemoteDomain));
						S2SConnection conn = new S2SConnection();

						/* From/To are not collected because they aren't really
						 * part of the S2S Connection but should be carried as
						 * packet information only */

						conn.Direction = 
							StateToEnum<S2SConnectionDirection>(
								record, ConnectionInfoFields.Direction,
								S2SConnectionDirection.Unknown);
						// Without a recognized protocol name, this takes the enum's zero value.
						conn.SecureProtocol = 
							StateToEnum<SupportedSecureProtocol>(
								record, ConnectionInfoFields.SecurityProtocol,
								default(SupportedSecureProtocol));
						conn.LocalEndPoint = FieldText(record, ConnectionInfoFields.LocalEndPoint);
						conn.RemoteEndPoint = FieldText(record, ConnectionInfoFields.RemoteEndPoint);

						// An item with domains but no endpoints still updates the group's state,
						// but adds no connection.
						if(conn.IsEmpty == false)
							_connections.Add(conn);
					}
				}

				_hasDetails = true;
			}
		}

		private static string FieldText(DataItem record, string var)
		{
			DataField field = record.Fields[var];
			// Null when the item has no such field or the field's value is null; callers treat
			// null as absent.
			return field == null || field.Value == null ? null : field.Value.ToString();
		}

		/// <summary>
		/// The field's text as a member of the enum, ignoring case; a missing or unknown text gives
		/// the default.
		/// </summary>
		private static T StateToEnum<T>(DataItem record, string var, T defaultValue) where T : struct
		{
			T value;
			// Numeric text parses to its number even when no member has that value.
			return Enum.TryParse(FieldText(record, var), true, out value) ? value : defaultValue;
		}

		public string DiscoNode
		{
			get
			{
				return _discoNode;
			}
		}

		public S2SDomainPairConnectionGroupState State
		{
			get
			{
				return _state;
			}
		}

		public S2SConnectionCategory Category
		{
			get
			{
				return _category;
			}
		}

		public JabberIDDomain LocalDomain
		{
			get
			{
				return _domainPair.LocalDomain;
			}
		}

		public JabberIDDomain RemoteDomain
		{
			get
			{
				return _domainPair.RemoteDomain;
			}
		}

		/// <summary>
		/// Returns the live list, which GetDetails clears and refills in place, so a held reference
		/// sees the new contents.
		/// </summary>
		public List<S2SConnection> Connections
		{
			get
			{
				return _connections;
			}
		}

		/// <summary>Defines a server to server connection within the domain pair.
		/// Depends on enhancements to administration namespace so that connection list
		/// includes both ends of the session</summary>
		public sealed class S2SConnection
		{
			private S2SConnectionDirection _direction;
			private SupportedSecureProtocol _secureProtocol;
			private string _localEndPoint;
			private string _remoteEndPoint;

			public string Id
			{
				get
				{
					// Example: endpoints "x" and "y" give "x/y"; a null endpoint adds nothing, so
					// a remote "y" alone gives "/y".
					return _localEndPoint + "/" + _remoteEndPoint;
				}
			}

			public S2SConnectionDirection Direction
			{
				get
				{
					return _direction;
				}

				// Internal setters let only this assembly fill in connection data, as GetDetails
				// does.
				internal set
				{
					_direction = value;
				}
			}

			public string LocalEndPoint
			{
				get
				{
					return _localEndPoint;
				}

				internal set
				{
					_localEndPoint = value;
				}
			}

			public string RemoteEndPoint
			{
				get
				{
					return _remoteEndPoint;
				}

				internal set
				{
					_remoteEndPoint = value;
				}
			}

			public SupportedSecureProtocol SecureProtocol
			{
				get
				{
					return _secureProtocol;
				}

				internal set
				{
					_secureProtocol = value;
				}
			}

			public bool IsEmpty
			{
				get
				{
					// One endpoint is enough for GetDetails to keep the connection.
					return ( _localEndPoint == null && _remoteEndPoint == null );
				}
			}
		}
	}
}
