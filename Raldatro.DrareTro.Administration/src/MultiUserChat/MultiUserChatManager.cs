/*
 * Manages multi-user chat components through discovery and admin commands. MUCComponents finds the
 * group-chat components by asking each of the server's items for its identities.
 * GetMultiUserChatRooms lists the rooms of one component. The configuration methods read and
 * submit data forms at the component's address.
 */
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Administration.MultiUserChat
{
	public class MultiUserChatManager : ConnectedAdminBase
	{
		#region Constructors

		public MultiUserChatManager(Session connection) : base(connection)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The rooms the component lists by discovery.
		/// </summary>
		public MultiUserChatRoomDictionary GetMultiUserChatRooms(JabberID mucComponent)
		{
			// SendAndReceive throws on an error answer. A reply of another kind throws, with the
			// discovery items namespace named as the failing command.
			DiscoveryItemsResponse items = SendAndReceive(new DiscoveryItemsRequest(mucComponent)) as DiscoveryItemsResponse;
			if (items == null)
				throw new AdminServiceBadResultException(RegisteredJabberNamespaces.DiscoveryItems);
			return new MultiUserChatRoomDictionary(items.Items, XMPPConnection);
		}

		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// The group-chat components among the server's items, found by discovery on first use.
		/// </summary>
		public JabberIDCollection MUCComponents
		{
			get
			{
				// Discovery runs only once. Later reads return the same collection, even if the
				// component list changes on the server.
				if (!_haveDiscod)
				{
					_mucAddresses = new JabberIDCollection();
					// If the server's items query gets no items reply, the collection stays empty
					// and is still cached.
					DiscoveryItemsResponse items = XMPPConnection.Send(new DiscoveryItemsRequest(new JabberID(XMPPConnection.Domain))) as DiscoveryItemsResponse;
					if (items != null)
						foreach (DiscoveryItem item in items.Items)
						{
							// One info query is sent for each item. An item with no info reply is
							// skipped, and a JID already in the list is not queried for identities
							// again.
							DiscoveryInfoResponse info = XMPPConnection.Send(new DiscoveryInfoRequest(item.JID)) as DiscoveryInfoResponse;
							if (info != null && !_mucAddresses.Contains(item.JID))
								foreach (DiscoveryInfoIdentity identity in info.Identities.Values)
									if (identity.Category == "conference")
									{
										// A single identity with category "conference" is enough
										// to add the item. The break stops the same JID being
										// added twice.
										_mucAddresses.Add(item.JID);
										break;
									}
						}
					// Set even when discovery found nothing, so an empty result is also cached.
					_haveDiscod = true;
				}
				return _mucAddresses;
			}
		}

		#endregion

		#region ADML Datafrom calls

		public const string GetGlobalOwnerConfigurationCommand = "administration.configuration.getglobalowner";
		
		public const string SetGlobalOwnerConfigurationCommand = "administration.configuration.setglobalowner";
		
		public const string GetRoomOwnerConfigurationCommand = "administration.configuration.getroomowner";
		
		public const string SetRoomOwnerConfigurationCommand = "administration.configuration.setroomowner";
		
		public const string GetComponentSettingsCommand = "administration.configuration.getcomponent";
		
		public const string SetComponentSettingsCommand = "administration.configuration.setcomponent";

		/// <summary>
		/// The default configuration form of the rooms of a multi-user chat component.
		/// </summary>
		public DataForm GetGlobalOwnerConfigurationForm(JabberID mucComponent)
		{
			// Returns an empty form when the reply holds no "x" item or is not a command response.
			return GetCommandForm(GetGlobalOwnerConfigurationCommand, mucComponent);
		}

		public void SetGlobalOwnerConfigurationForm(JabberID mucComponent, DataForm form)
		{
			// Throws AdminServiceBadResultException when no reply comes back.
			SubmitCommandForm(SetGlobalOwnerConfigurationCommand, mucComponent, form);
		}
		#endregion

		#region Private Fields

		private JabberIDCollection _mucAddresses;
		private bool _haveDiscod;

		#endregion
	}
}
