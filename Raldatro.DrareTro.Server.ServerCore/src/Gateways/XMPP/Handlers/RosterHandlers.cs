#region Using Directives
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Data;
	
	using Raldatro.DrareTro.Administration;
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.IQ;
	using Raldatro.DrareTro.Core.IQ.Roster;
	using Raldatro.DrareTro.Core.Presence;
	using Raldatro.DrareTro.Core.Stream;
	using Raldatro.DrareTro.Server.ServerCore.Configuration;
	using Raldatro.DrareTro.Server.ServerCore.Data;
	using Raldatro.DrareTro.Server.ServerCore.Discovery;
	using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
	using Raldatro.DrareTro.Server.ServerCore.Security;
	using Raldatro.Trace;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
	/// <summary>
	/// XMPP Roster Handler
	/// http://www.xmpp.org/extensions/xep-0083.html
	/// http://xmpp.org/rfcs/rfc3921.html#roster
	/// </summary>
	[Discovery.Feature("jabber:iq:roster")]
	[Traceable(TraceLevel.Low)]
	public class RosterHandlers: NonRoutableIQPacketHandlerBase
	{
		public RosterHandlers(XMPPGateway g): base(g)
		{
			
		}

		[HandlesPacketOfTypeAttribute(typeof(RosterRequest))]
		protected void RosterRequestHandler(PacketTransaction pt)
		{
			BasicNonRoutableHandlerAllowNodes(pt);
		}

		[HandlesPacketOfTypeAttribute(typeof(RosterChange))]
		protected void RosterAddHandler(PacketTransaction pt)
		{
			BasicNonRoutableHandler(pt);
		}

		public override IQResultPacket GenerateIQResponse(IQPacket p, PacketTransaction pt)
		{
			if(p is RosterRequest)
			{
				return RosterRequest(WConvert.ToRosterRequest(p));
			}
			if(p is RosterChange)
			{
				return RosterAdd(WConvert.ToRosterChange(p));
			}
			return null;
		}

		protected IQResultPacket RosterRequest(RosterRequest p)
		{
			if(p.To.HasNode)
			{
				//looking for managed roster
				if(ManagedRosterCache.IsGroupJID(p.To, SessionManager))
				{
					if(ManagedRosterCache.HasPermissionToRetrieveRenderedRoster(p.From, p.To, SessionManager))
					{
						ManagedRosterItemCollection irc = ManagedRosterCache.LookupManagedRosterBYJID(p.To, SessionManager, new ArrayList());
						return new RosterResponse(irc);
					}
					else
					{
						SessionManager.Server.HandleException(new ForbiddenPacketException("You do not have permission to retrieve the managed roster.", p));
						return null;
					}
				}
				else
				{
					SessionManager.Server.HandleException(new ItemNotFoundPacketException("The addressed item does not contain a server managed roster.", p));
					return null;
				}
			}

			// user is looking for his roster

			JabberID full = SessionManager.GetJID(p.SocketID);
			DataSet ds = RosterUtilities.GetRosterAndSetAsRetrieved(SessionManager, full);

			try 
			{ 
				RosterItems finalItems = new RosterItems();
				string domain = SessionManager.GetRootDomainName(p.To.Server);
				DomainProperties prop = SessionManager.GetDomainProperties(domain);

				if(((XMPPGateway)Gateway).Configuration.RosterSupportEnabled && prop.AllowManagedRosters)
				{
					//Retrieve managed roster
					RosterItems ri = ManagedRosterCache.LookupManagedRosterForUser(full.BareJID, SessionManager);
					finalItems.Merge(ri);
				}

				if(!ds.Tables["UserRoster"].Rows[0].IsNull("UserJID"))
				{
					Dictionary<JabberID, RosterItem> rosterHash = RosterUtilities.ParseRosterDatasetToHashTable(ds);

					RosterItems unManagedRosterItems = new RosterItems();

					if(prop.AllowUnManagedRosters)
					{
						foreach(KeyValuePair<JabberID, RosterItem> entry in rosterHash)
						{
							if(!ManagedRosterCache.IsGroupJID(entry.Value.JID, SessionManager) 
								|| (((XMPPGateway)Gateway).Configuration.RosterSupportEnabled && prop.AllowManagedRosters))
							{
								unManagedRosterItems.Add(entry.Value);
							}
						}

						finalItems.Merge(unManagedRosterItems);
					}
				}

				return new RosterResponse(finalItems);
			}
			finally
			{
				ds.Dispose();
			}
		}




		/// <summary>
		/// Simple packet validation is handled by base.HandlePacket().
		/// 
		/// This method makes sure that we are not removing an item from the roster that does not exist.
		/// Only items present in the RosterTable or ManagedRosterTable may be removed.
		/// No Item Node is allowed in the Remove node.
		/// No Groups may be add to RM rosters eceopt for the group(s) it is already contained in.
		/// No Other Groups may be added to the roster.
		/// new roster ids are placed within the xmpp datatable
		/// 
		/// A Roster change may never contain more than one node with the same jid.  This test should be
		/// moved into the roster change packter parsing.
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		protected IQResultPacket RosterAdd(RosterChange p)
		{
			string domain = SessionManager.GetRootDomainName(p.To.Server);
			DomainProperties prop = SessionManager.GetDomainProperties(domain);

			if(!prop.AllowUnManagedRosters)
			{
				SessionManager.Server.HandleException(new BadRequestPacketException("Adding custom rosters/groups is not supported by this domain.", p, PacketExceptionActionTypeEnum.NonFatalError));
				return null;
			}

			JabberID userResource = SessionManager.GetJID(p.SocketID);
			JabberID userNode = userResource.BareJID.CloneAsJID();
			DataSet rosterSet = RosterUtilities.GetRoster(SessionManager, userResource);

			// invalidate cache immediately to avoid race condition on
			// new changes.
			SessionManager.InvalidateCachedRoster(p.SocketID);

			StringDictionary confirmDuplicate = new StringDictionary();
			foreach(RosterItem RI in p.Items)
			{
				if(RI.JID.HasResource)
				{
					RI.JID.Resource = string.Empty;
				}

				if(confirmDuplicate.ContainsKey(RI.JID.ToBareString()))
				{
					string message = string.Format("The JID '{0}' may only be present one time in a Roster Change reqeust.", RI.JID.ToBareString());
					SessionManager.Server.HandleException(new BadRequestPacketException(message, p, PacketExceptionActionTypeEnum.NonRecoverableError));
					return null;
				}
				confirmDuplicate.Add(RI.JID.ToBareString(), string.Empty);
			}

			UserManager usrmgr = SessionManager.GetUserManager(p.SocketID);

			Dictionary<JabberID, RosterItem> rosterHash = RosterUtilities.ParseRosterDatasetToHashTable(rosterSet);
			foreach(RosterItem RI in p.Items)
			{
				JabberID contactNode = RI.JID.BareJID;
				bool managedRosterItem = false;
				ArrayList managedGroups = null;
				if(((XMPPGateway)Gateway).Configuration.RosterSupportEnabled)
				{
					managedGroups = ManagedRosterCache.GetManagedGroupsForContactOnUserRoster(userNode, contactNode, SessionManager);
					managedRosterItem = managedGroups.Count > 0;
				}
				else
					managedRosterItem = false;
				bool unManagedRosterItem = rosterHash.ContainsKey(RI.JID.BareJID);

				#region New Roster Item Operations
				if(!managedRosterItem && !unManagedRosterItem) //new roster item
				{
					if(RI.Subscription.ToLower().Equals("remove"))
					{
						// attempt to remove an item that is nonexistant
						string message = string.Format("The JID '{0}' does not exist in the roster, and may not be removed.", RI.JID.ToBareString());
						SessionManager.Server.HandleException(new BadRequestPacketException(message, p, PacketExceptionActionTypeEnum.NonRecoverableError));
						return null;
					}
					else
					{
						//A common client behavior is to send the full target names of domains we support.  
						if(RI.JID.IsBareJID() &&
							!RI.HasExplicitName() &&
							SessionManager.IsRootDomain(RI.JID.Server))
						{
							User tmpUser;
							if(usrmgr.TryGetUser(RI.JID.ToString(), out tmpUser))
								RI.Name = tmpUser.FriendlyName;
						}

						int rosterID = Convert.ToInt32(rosterSet.Tables[0].Rows[0]["RosterID"]);
						RosterUtilities.AddUserToRoster(SessionManager, userResource, rosterID, RI);
					}
				}
				#endregion


				#region Process new Managed Rosters Requests
				// process new managed roster items
				else if(managedRosterItem && !unManagedRosterItem) //attempt made to add a managed roster item manually
				{
					if(RI.Subscription.ToLower().Equals("remove"))
					{
						// attempt to remove an item that is nonexistant
						string message = string.Format("The JID '{0}' exists only in managed roster groups, and may not be removed.", RI.JID.ToBareString());
						SessionManager.Server.HandleException(new BadRequestPacketException(message, p, PacketExceptionActionTypeEnum.NonRecoverableError));
						return null;			
					}
					else
					{
						bool groupsContainsExtraGroups = false;
						foreach(string groupName in RI.Groups)
						{
							if(!managedGroups.Contains(groupName))
							{
								groupsContainsExtraGroups = true;
							}
						}

						RosterItem cloneRI = RI.CloneAsRosterItem();
						if(groupsContainsExtraGroups)
						{
							ArrayList removeGroups = new ArrayList();
							foreach(string groupName in cloneRI.Groups)
							{
								if(managedGroups.Contains(groupName))
								{
									removeGroups.Add(groupName);
								}
							}
							foreach(string aname in removeGroups)
							{
								cloneRI.Groups.Remove(aname);
							}
						}

						User tmpUser;
						if(usrmgr.TryGetUser(cloneRI.JID.ToString(), out tmpUser))
							cloneRI.Name = tmpUser.FriendlyName;
						cloneRI.Subscription = "both";

						int rosterID = Convert.ToInt32(rosterSet.Tables[0].Rows[0]["RosterID"]);
						RosterUtilities.AddUserToRoster(SessionManager, userResource, rosterID, cloneRI);

						// attempt to keep the packet consistent
						RI.Subscription = "both";
						RI.Name = cloneRI.Name;

					}
				}
				#endregion

				#region Process requests to upgrade managed roster items with new unManaged groups
				// if the item exists in the managed roster and user attempts to add unManaged groups
				// edit the user in their roster, this isn't the most efficient process thanks to the add/remove
				// behavior of the BIRD roster editing system.
				// add the new unManaged groups
				else if(managedRosterItem && unManagedRosterItem)
				{
					if(RI.Subscription.ToLower().Equals("remove"))
					{
						if(!RemoveUserFromRoster(userResource, rosterSet, RI, p, managedRosterItem, unManagedRosterItem))
							return null;
					}
					else
					{
						ArrayList newGroups = new ArrayList();
						foreach(string groupName in managedGroups)
						{
							if(!RI.Groups.Contains(groupName))
							{
								newGroups.Add(groupName);
							}
						}

						foreach(string groupName in newGroups)
						{
							RI.Groups.Add(groupName);
						}

						// below i am forcing the retrieval of the user name from the repository

						RosterItem cloneRI = RI.CloneAsRosterItem();
						foreach(string groupName in managedGroups)
						{
							cloneRI.Groups.Remove(groupName);
						}

						User tmpUser;
						if(usrmgr.TryGetUser(cloneRI.JID.ToString(), out tmpUser))
							cloneRI.Name = tmpUser.FriendlyName;
						cloneRI.Subscription = "both";
						RosterUtilities.EditUserInRoster(rosterSet, cloneRI, rosterHash, managedGroups);

						// attempt to keep the packet consistent
						RI.Subscription = "both";
						RI.Name = cloneRI.Name;
					}
				}
				#endregion

				#region Process UnManaged Roster Operations
				// user entry already exists in roster
				else if(!managedRosterItem && unManagedRosterItem) // editing operation
				{
					if(RI.Subscription.ToLower().Equals("remove"))
					{
						if(!RemoveUserFromRoster(userResource, rosterSet, RI, p, managedRosterItem, unManagedRosterItem))
							return null;
					}
					else
					{
						if(RI.Name == null || RI.Name.Equals(string.Empty) || RI.Name.Equals(RI.JID.BareJID))
						{
							User tmpUser;
							if(usrmgr.TryGetUser(RI.JID.ToString(), out tmpUser))
								RI.Name = tmpUser.FriendlyName;
						}
						RI.Subscription = "both";
						RosterUtilities.EditUserInRoster(rosterSet, RI, rosterHash, managedGroups);
					}
				}
				#endregion


				#region Process Miscellaneous Roster Errors
				else // this should NEVER happen
				{
					string message = string.Format("Unable to process the Roster Change request.", RI.JID.ToBareString());
					SessionManager.Server.HandleException(new BadRequestPacketException(message, p, PacketExceptionActionTypeEnum.NonRecoverableError));
					return null;
				}
				#endregion
			}	



			SendAndForget(new IQResultResponse(userResource, userResource, p.ID, p.SocketID));

			// get a fresh dataset after changes have taken place
			rosterSet = RosterUtilities.GetRoster(SessionManager, userResource);

			RosterUtilities.SendRosterDiffgram(userResource, p, rosterSet, SessionManager, new RosterUtilities.PacketSendMethod(SendAndForget));
			return null; // no iq responses;
		}

		
		/// <summary>
		/// When someone removes an unmanaged user from his roster, and the contact has the requestor in his roster,
		///  the requestor ends up seeing the contact as 'unavailable' in his roster even thoguh he is removed from the
		///  requestor's roster. Hence, this improvement in the method....
		/// 
		/// 
		///  We need to check for the case of where the contact to be removed has  ref: userResource . So, in that case
		/// we need to send the outbound subscribe and unsubscribed to the contact and update the contact with the new 
		/// subscription remove for the 'userResource' so that the contact receives this and the contact sends an
		/// unavailable presence to the userResource as it is being removed from the contact's roster
		/// 
		/// </summary>
		/// <param name="userResource"></param>
		/// <param name="RosterSet"></param>
		/// <param name="RI"></param>
		/// <param name="originalRequest"></param>
		/// <returns></returns>
		private bool RemoveUserFromRoster(JabberID userResource, DataSet RosterSet, RosterItem RI, RosterChange originalRequest, bool isManagedRosterItem, bool isUnManagedRosterItem)
		{
			// unsubscribe +|| unsubscribed
			JabberID contactNode = new JabberID(RI.JID.JabberIDNoResource);
			JabberID userNode = new JabberID(userResource.JabberIDNoResource);

			if(!((XMPPGateway)Gateway).Configuration.RosterSupportEnabled)
			{
				if(isManagedRosterItem)
				{
					throw new ArgumentException("Managed Item Configuration");
				}
			}

			if(!RI.Subscription.ToLower().Equals("remove"))
			{
				throw new ArgumentException("Subscription Type for Roster Item is not set to 'remove'");
			}

			if(RI.Groups.Count != 0)
			{
				SessionManager.Server.HandleException(new BadRequestPacketException("A 'Remove' Node may not have a Group Item Node.", originalRequest, PacketExceptionActionTypeEnum.NonRecoverableError));
				return false;
			}

			if(!isUnManagedRosterItem && !isManagedRosterItem)
			{
				SessionManager.Server.HandleException(new BadRequestPacketException("The target JID does not exist in the roster.", originalRequest, PacketExceptionActionTypeEnum.NonRecoverableError));
				return false;
			}

			if(isManagedRosterItem && !isUnManagedRosterItem)
			{
				SessionManager.Server.HandleException(new NotAllowedPacketException("A Managed Roster Item may not be deleted", originalRequest, PacketExceptionActionTypeEnum.NonFatalError));
				return false;
			}

			if(!isManagedRosterItem) //remove in unmanaged roster
			{
				if(isUnManagedRosterItem)
				{
					int unmanagedRosterUserID = GetRosterUserID(RosterSet, contactNode);
					//fake out a subscribe||subscribed||unsubscribe||unscubscribed sequence
					// to coax the server to behave particularly with respect to the sending
					// of probes and notifications.
					DeleteUnManagedUser(userNode, userResource, contactNode, unmanagedRosterUserID);
					SessionManager.InvalidateCachedRoster(userResource);
				}
			}

			if(isManagedRosterItem) //remove in managed roster
			{
				if(isUnManagedRosterItem)
				{
					int unmanagedRosterUserID = GetRosterUserID(RosterSet, contactNode);
					Data.Rosters.DeleteRosterUser(unmanagedRosterUserID);
					SessionManager.InvalidateCachedRoster(userResource);
				}
			}

			return true;
		}

		private void DeleteUnManagedUser(JabberID userNode, JabberID userResource, JabberID contactNode, int unmanagedRosterUserID)
		{
			bool foreignJID = !SessionManager.IsDomainSupported(contactNode.Server);
			bool isLocalToCluster = false;
			if(!foreignJID)
			{
				isLocalToCluster = SessionManager.IsJIDLocalToCluster(contactNode);
			}

			UnsubscribeRequest unsubRequest = new UnsubscribeRequest(contactNode, userNode.CloneAsJID());

			if(foreignJID)
			{
				SendAndForget(unsubRequest);
			}
			else
			{
				if(isLocalToCluster)
				{
					XMPPGateway gateway = Gateway as XMPPGateway;
					gateway.PresenceHandler.UnsubscribeRequestHandlerInbound(unsubRequest);
				}
			}

			UnsubscribedResponse unsubResponse = new UnsubscribedResponse(contactNode, userNode.CloneAsJID());

			if(foreignJID)
			{
				SendAndForget(unsubResponse);
			}
			else
			{
				if(isLocalToCluster)
				{
					XMPPGateway gateway = Gateway as XMPPGateway;
					gateway.PresenceHandler.UnsubscribedResponseHandlerInbound(unsubResponse);
				}
			}

			Rosters.DeleteRosterUser(unmanagedRosterUserID);
			SessionManager.InvalidateCachedRoster(userResource);
			PresenceUtilities.SendOutboundUnAvailablePresenceToNode(userNode, contactNode, SessionManager);
		}

		private int GetRosterUserID(DataSet rosterSet, JabberID contactNode)
		{
			// figure out the user id that we are dealing with,
			int rosterUserID = -1;
			string contactBareJID = contactNode.BareJID.ToString();
			foreach(DataRow dr in rosterSet.Tables[0].Rows)
			{
				if(JabberID.Parse(Convert.ToString(dr["UserJID"])).ToString().Equals(contactBareJID))
				{
					rosterUserID = Convert.ToInt32(dr["RosterUserID"]);
					break;
				}
			}
			return rosterUserID;
		}



		
	}
}
