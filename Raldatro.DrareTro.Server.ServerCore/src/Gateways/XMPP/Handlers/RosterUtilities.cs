/*
 * Static helpers that read a user's roster from the data layer as a DataSet, turn its rows into
 * RosterItem objects, write contact and group changes back, and push changes to the owner's
 * connected resources. A contact can appear on several rows, one per group, so the parsers merge
 * rows with the same JID by collecting their group names. AddUserToRoster invalidates the session
 * manager's cached roster after writing, so later reads see the change. The push methods clone the
 * change, refresh each subscription from the roster DataSet, and send a copy to every resource of
 * the owner: by socket when the resource is local to the cluster, or by To address when it is not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
using WTrace = Raldatro.Trace.WTrace;
using TraceableAttribute = Raldatro.Trace.TraceableAttribute;
using TraceLevel = Raldatro.Trace.TraceLevel;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
    [TraceableAttribute(TraceLevel.Verbose)]
    public class RosterUtilities
    {
        #region Roster Acquisition Methods
        /// <summary>
        /// Reads the roster by bare JID, passing the full resource string and a true flag along. It
        /// then records on the session manager that this resource has retrieved its roster. The
        /// read comes first, so if it throws, the resource is never marked.
        /// </summary>
        public static DataSet GetRosterAndSetAsRetrieved(SessionManager SM, JabberID UserResource)
        {
            DataSet FullRoster = Rosters.ReadUserRosterByUserJID(UserResource.JabberIDNoResource, true, UserResource.ToString());
            SM.SetRosterDataset(UserResource, true);
            return FullRoster;
        }

        /// <summary>
        /// Reads by bare JID only and leaves session state untouched, unlike
        /// GetRosterAndSetAsRetrieved.
        /// </summary>
        public static DataSet GetRoster(SessionManager SM, JabberID UserResource)
        {
            return Rosters.ReadUserRosterByUserJID(UserResource.ToBareString());
        }

        /// <summary>
        /// Takes RosterID from the first row of the first table, so an empty roster table throws
        /// instead of yielding an ID.
        /// </summary>
        public static int GetRosterID(DataSet fullRoster)
        {
            return Convert.ToInt32(fullRoster.Tables[0].Rows[0]["RosterID"]);
        }
        #endregion

        #region Adding User to Roster Methods
        /// <summary>
        /// The passed roster is used only for its ID. The set is then re-read, so the caller gets
        /// one that includes the new contact.
        /// </summary>
        public static DataSet AddUserToRosterAndRefreshRosterSet(SessionManager SM, JabberID UserResource, DataSet fullRoster, RosterItem RI)
        {
            AddUserToRoster(SM, UserResource, RosterUtilities.GetRosterID(fullRoster), RI);
            return GetRoster(SM, UserResource);
        }

        public static void AddUserToRoster(SessionManager SM, JabberID UserResource, DataSet fullRoster, RosterItem RI)
        {
            AddUserToRoster(SM, UserResource, RosterUtilities.GetRosterID(fullRoster), RI);
        }

        /// <summary>
        /// With no group, one contact row is created with the subscription as given. With groups,
        /// the first group creates the contact and its group link together. The returned ID then
        /// links each remaining group to that same contact.
        /// </summary>
        public static void AddUserToRoster(SessionManager SM, JabberID UserResource, int RosterId, RosterItem RI)
        {
            try
            {
                if (RI.Group.Equals(String.Empty))
                {
                    Rosters.CreateRosterUser(RosterId, RI.Subscription, RI.JID.ToBareString(), RI.Name);
                }
                else
                {
                    int rosterUserID = 0;
                    foreach (string Group in RI.Groups)
                    {
                        // An empty subscription defaults to "both" before the first create.
                        // Because RI itself is changed, the caller's item carries the new value
                        // afterward.
                        if (RI.Subscription.Equals(String.Empty)) RI.Subscription = RosterItem.SubscriptionTypes.both.ToString();
                        // Zero marks that no contact row exists yet for this item.
                        if (rosterUserID == 0)
                        {
                            rosterUserID = Rosters.CreateRosterUserAndGroup(RosterId, RI.Subscription, RI.JID.ToBareString(), RI.Name, Group);
                        }
                        else
                        {
                            Rosters.CreateRosterUserGroup(rosterUserID, Group);
                        }
                    }
                }
                // Runs only after every write has succeeded; if a create throws, the exception
                // propagates and the cache is left as it was.
                SM.InvalidateCachedRoster(UserResource);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region Pushing Roster Change to All Resources Methods
        /// <summary>
        /// Matches SM.SendAndForget, so a send routine for local resources can be passed in. Remote
        /// resources always go through SM.SendAndForget.
        /// </summary>
        public delegate void PacketSendMethod(Packet PacketToSend);
        /// <summary>
        /// Wraps the single item in a change. SendRosterDiffgram then replaces its subscription
        /// with the stored one unless it is "remove".
        /// </summary>
        public static void PushRosterItemChangeToAllResources(SessionManager SM, DataSet fullRoster, JabberID OriginatingUserResource, RosterItem RI)
        {
            RosterChange RC = new RosterChange(RI);
            SendRosterDiffgram(OriginatingUserResource, RC, fullRoster, SM, SM.SendAndForget);
        }

        /// <summary>
        /// Builds the change from the roster row whose JID equals ToNodeJID, with groups merged as
        /// ExtractRosterItemFromRosterSet does.
        /// </summary>
        public static void PushRosterItemChangeToAllResources(SessionManager SM, DataSet fullRoster, JabberID OriginatingUserResource, JabberID ToNodeJID)
        {
            RosterChange RC = new RosterChange(ExtractRosterItemFromRosterSet(fullRoster, ToNodeJID));
            SendRosterDiffgram(OriginatingUserResource, RC, fullRoster, SM, SM.SendAndForget);
        }

        #endregion
        #region Roster Information Extraction Methods

        /// <summary>
        /// Compares each row's UserJID as an exact string against the contact's bare JID, and the
        /// first match wins. "none" is returned when no row matches, including for an empty table.
        /// </summary>
        public static string GetRosterSubscriptionType(DataSet Rosterset, JabberID contactJID)
        {
            foreach (DataRow row in Rosterset.Tables[0].Rows)
            {
                if (Convert.ToString(row["UserJID"]).Equals(contactJID.ToBareString()))
                {
                    return Convert.ToString(row["SubscribeType"]);
                }
            }
            return "none";
        }
        /// <summary>
        /// Create a Dictionary based on the contents of a roster - key is JID, value is the roster item.
        /// The keys in the dictionary force a JID to be bare (without resource) - using this method for 
        /// subscription type lookups when resource JIDs exist will fail
        /// 
        /// multiple groups are permitted with CSX Roster Set
        /// </summary>
        /// <param name="RosterSet">The roster set.</param>
        /// <returns></returns>
        public static Dictionary<JabberID, RosterItem> ParseRosterDatasetToHashTable(DataSet RosterSet)
        {
            DataTable RosterTable = RosterSet.Tables["UserRoster"];
            return ParseRosterDatasetToHashTable(RosterTable);
        }

        /// <summary>
        /// Rows whose JID parses as empty are skipped. For a repeated JID, only the group is added,
        /// so name, subscription, pending state and locality all come from the first row. For
        /// example, rows (a@x, Friends) and (a@x, Work) become one item with groups Friends and
        /// Work. A null GroupName converts to an empty string and is added as such.
        /// </summary>
        public static Dictionary<JabberID, RosterItem> ParseRosterDatasetToHashTable(DataTable RosterTable)
        {
            Dictionary<JabberID, RosterItem> UserTable = new Dictionary<JabberID, RosterItem>();
            foreach (DataRow row in RosterTable.Rows)
            {
                JabberID userJID = JabberID.ParseNoStringPrep(row["UserJID"].ToString());
                if (userJID.IsEmpty) continue;
                string userName = Convert.ToString(row["UserName"]);
                string subscribeType = Convert.ToString(row["SubscribeType"]);


                string groupName = Convert.ToString(row["GroupName"]);
                string pendingState = String.Empty;
                // A true PendingOut becomes the "subscribe" pending state; a false or null one
                // leaves the state empty.
                if (!row.IsNull("PendingOut") && Convert.ToBoolean(row["PendingOut"])) pendingState = "subscribe";

                RosterItem RI;
                if (UserTable.TryGetValue(userJID, out RI))
                {
                    //rosteritem found - just add the group
                    RI.Groups.Add(groupName);
                }
                else
                {
                    //create processable rosteritem
                    RI = new RosterItem(userJID, userName, subscribeType, pendingState, groupName);
                    // IsRosterUserLocal must be non-null on the first row for each contact,
                    // because Convert.ToBoolean throws on DBNull.
                    RI.IsUserLocalToCluster = Convert.ToBoolean(row["IsRosterUserLocal"]);
                    UserTable.Add(userJID, RI);
                }
            }
            return UserTable;
        }

        /// <summary>
        /// Walks every row, not just the first match, so all groups for the target are gathered.
        /// Returns null when no row's JID equals TargetJID.
        /// </summary>
        public static RosterItem ExtractRosterItemFromRosterSet(DataSet RosterSet, JabberID TargetJID)
        {
            RosterItem RI = null;
            foreach (DataRow row in RosterSet.Tables["UserRoster"].Rows)
            {
                JabberID userJID = new JabberID(Convert.ToString(row["UserJID"]));
                if (userJID.Equals(TargetJID))
                {
                    //thanks to the SQL COALESCE command, it's unlikely that CLR will
                    //see a NULL value for userName, but we'll check to make sure
                    //and if so, we'll fill it up via the userJID
                    string userName = null;
                    // Falls back to the JID text as the display name, so the item never carries a
                    // null name.
                    if (row.IsNull("UserName"))
                    {
                        userName = Convert.ToString(row["UserJID"]);
                    }
                    else
                    {
                        userName = Convert.ToString(row["UserName"]);
                    }

                    string subscribeType = Convert.ToString(row["SubscribeType"]);

                    string groupName = Convert.ToString(row["GroupName"]);

                    // As in the dictionary parser, a null PendingOut counts as not pending.
                    bool Pending = !row.IsNull("PendingOut") && Convert.ToBoolean(row["PendingOut"]);
                    string pendingState = Pending ? "subscribe" : String.Empty;

                    if (RI == null)
                    {
                        RI = new RosterItem(userJID, userName, subscribeType, pendingState, groupName);
                    }
                    else
                    {
                        RI.Groups.Add(groupName);
                    }
                }
            }
            return RI;
        }

        /// <summary>
        /// Reports the stored subscription state for a contact. It looks first in the roster rows,
        /// then in the managed roster items. rosterID is read from the first row before any search,
        /// so an empty roster table throws here.
        /// </summary>
        public static void ExtractSubscriptionInformationFromRosterSet(DataSet RosterSet, ManagedRosterItemCollection managedRosterItems, JabberID TargetJID,
            out string subscriptionType, out bool PendingIn, out bool PendingOut, out int rosterID, out int rosterUserID)
        {
            rosterID = Convert.ToInt32(RosterSet.Tables[0].Rows[0]["RosterID"]);
            foreach (DataRow row in RosterSet.Tables["UserRoster"].Rows)
            {
                JabberID userJID = new JabberID(Convert.ToString(row["UserJID"]));
                // Matching ignores the resource. The first matching row supplies every output, and
                // its PendingIn and PendingOut must be non-null for Convert.ToBoolean.
                if (userJID.Equals(TargetJID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
                {
                    subscriptionType = Convert.ToString(row["SubscribeType"]);


                    PendingIn = Convert.ToBoolean(row["PendingIn"]);
                    PendingOut = Convert.ToBoolean(row["PendingOut"]);
                    rosterUserID = Convert.ToInt32(row["RosterUserID"]);
                    return;
                }
            }

            if (managedRosterItems != null)
            {
                foreach (ManagedRosterItem managedRosterItem in managedRosterItems)
                {
                    if (managedRosterItem.JID.Equals(TargetJID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
                    {
                        // A contact known only from a managed roster has no roster rows, so both
                        // IDs are set to -1, overriding the rosterID read above.
                        subscriptionType = managedRosterItem.Subscription;
                        PendingIn = false;
                        PendingOut = false;
                        rosterUserID = -1;
                        rosterID = -1;

                        return;
                    }
                }
            }

            // When the contact is not found, rosterUserID is 0 while rosterID keeps the real
            // roster ID. Callers can therefore tell the cases apart: above 0 means a stored row,
            // -1 a managed item, 0 not present.
            subscriptionType = String.Empty;
            PendingIn = false;
            PendingOut = false;
            rosterUserID = 0;
        }

        #endregion

        /// <summary>
        /// Applies a client edit to one stored contact: it renames the contact, then removes and
        /// adds group links by comparing the original and new group lists. Groups named in
        /// managedGroupNamesForContactOnRoster are never added or removed here. For example,
        /// original {A,B}, new {B,C} and no managed groups deletes A and creates C.
        /// </summary>
        public static void EditUserInRoster(DataSet RosterSet, RosterItem NewRosterItem, Dictionary<JabberID, RosterItem> originalRosterUsers, ArrayList managedGroupNamesForContactOnRoster)
        {
            int rosterID = Convert.ToInt32(RosterSet.Tables[0].Rows[0]["RosterID"]);
            foreach (DataRow row in RosterSet.Tables[0].Rows)
            {

                // Matches on the full JID text, not the bare form, and only the first matching row
                // is processed because of the break at the end.
                if (Convert.ToString(row["UserJID"]).Equals(NewRosterItem.JID.ToString()))
                {
                    int rosterUserID = Convert.ToInt32(row["RosterUserID"]);
                    string oldName = Convert.ToString(row["UserName"]);

                    // A contact shown in any managed group keeps its stored name, even if the new
                    // name differs.
                    if (managedGroupNamesForContactOnRoster.Count == 0 && !oldName.Equals(NewRosterItem.Name))
                    {
                        if (Trace.WTrace.TraceEnabled)
                        {
                            Trace.WTrace.TraceVerbose("Server", typeof(RosterUtilities), "Updating Roster Item Name from {0} to {1} on Roster {2} for Roster User ID {3}", oldName, NewRosterItem.Name, rosterID, rosterUserID);
                        }
                        Rosters.UpdateRosterUserJIDName(rosterUserID, rosterID, NewRosterItem.JID.ToString(), NewRosterItem.Name);
                    }

                    // originalRosterUsers must hold the JID, or the indexer throws
                    // KeyNotFoundException.
                    RosterItem OriginalRosterItem = originalRosterUsers[NewRosterItem.JID];
                    foreach (string oldRosterGroup in OriginalRosterItem.Groups)
                    {
                        if (!managedGroupNamesForContactOnRoster.Contains(oldRosterGroup) && !NewRosterItem.Groups.Contains(oldRosterGroup))
                        {
                            foreach (DataRow innerRow in RosterSet.Tables[0].Rows)
                            {
                                // Rows without a group link (null GroupName or RosterUserGroupID)
                                // are skipped. The break deletes only the first link row found for
                                // the group.
                                if (Convert.ToInt32(innerRow["rosterUserID"]) == rosterUserID &&
                                    !innerRow.IsNull("GroupName") &&
                                    Convert.ToString(innerRow["GroupName"]).Equals(oldRosterGroup) &&
                                    !innerRow.IsNull("RosterUserGroupID"))
                                {
                                    if (Trace.WTrace.TraceEnabled)
                                    {
                                        Trace.WTrace.TraceVerbose("Server", typeof(RosterUtilities), "Deleting Roster Group {0} for Roster UserID {1}", oldRosterGroup, rosterUserID);
                                    }
                                    int rosterUserGroupID = Convert.ToInt32(innerRow["RosterUserGroupID"]);
                                    Rosters.DeleteRosterUserGroup(rosterUserGroupID);
                                    break;
                                }
                            }
                        }
                    }

                    foreach (string newRosterGroup in NewRosterItem.Groups)
                    {
                        if (!managedGroupNamesForContactOnRoster.Contains(newRosterGroup) && !OriginalRosterItem.Groups.Contains(newRosterGroup))
                        {
                            if (Trace.WTrace.TraceEnabled)
                            {
                                Trace.WTrace.TraceVerbose("Server", typeof(RosterUtilities), "Creating Roster Group {0} for Roster UserID {1}", newRosterGroup, rosterUserID);
                            }
                            Rosters.CreateRosterUserGroup(rosterUserID, newRosterGroup);
                        }
                    }
                    break;

                }
            }
        }

        /// <summary>
        /// Items are cloned, so the caller's change object is not modified. Unless an item's
        /// subscription is "remove" (compared case-insensitively), it is overwritten with the
        /// SubscribeType of every row whose UserJID equals the item's full JID text. The last
        /// matching row therefore wins.
        /// </summary>
        public static void SendRosterDiffgram(JabberID OwnerJID, RosterChange p, DataSet RosterSet, SessionManager SM, PacketSendMethod sendMethod)
        {
            RosterChange RC = new RosterChange();
            foreach (RosterItem RI in p.Items)
            {
                RosterItem clonedRI = WConvert.ToRosterItem(RI.Clone());

                if (!clonedRI.Subscription.ToLower().Equals("remove"))
                {
                    foreach (DataRow row in RosterSet.Tables[0].Rows)
                    {
                        if (Convert.ToString(row["UserJID"]).Equals(clonedRI.JID.ToString()))
                        {
                            clonedRI.Subscription = Convert.ToString(row["SubscribeType"]);
                        }
                    }
                }
                RC.Items.Add(clonedRI);
            }

            RC.From = OwnerJID;

            // Resources are looked up by the owner's bare JID, and none is skipped, so the
            // resource that made the change is sent the push as well.
            UserResourcesCache.UserResourceLoginInformation[] resources =
                UserResourcesCache.ReadUserResourcesByUserJID(OwnerJID.BareJID).UserResourceArray;

            foreach (UserResourcesCache.UserResourceLoginInformation resourceLoginInfo in resources)
            {
                JabberID targetResource = resourceLoginInfo.fullResourceJID.CloneAsJID();
                // Every resource gets its own clone, because the SocketID set below is per
                // resource. To and From are cleared; a local resource is reached by its socket and
                // a remote one by the To address set below.
                RosterChange localRC = WConvert.ToRosterChange(RC.Clone());
                localRC.To = new JabberID();
                localRC.From = new JabberID();

                // A local resource that is not online and available gets nothing, and sendMethod
                // is not called for it.
                if (SM.IsJIDLocalToCluster(targetResource))
                {
                    if (SM.IsJIDOnlineAndAvailable(targetResource))
                    {
                        // if the user is local, we need to set it up to use socketid
                        localRC.SocketID = SM.GetSocketID(targetResource);
                        sendMethod(localRC);
                    }
                }
                else
                {
                    // Remote copies ignore sendMethod and always go through SM.SendAndForget,
                    // addressed to the resource.
                    localRC.To = targetResource;
                    SM.SendAndForget(localRC); // if remote, send it to the target remote server for processing
                }
            }
        }

        /// <summary>
        /// Compares only the first table's UserJID values as exact strings against the bare JID,
        /// stopping at the first hit.
        /// </summary>
        public static bool RosterContainsJID(DataSet rosterSet, JabberID JID)
        {
            string BareJID = JID.ToBareString();
            foreach (DataRow row in rosterSet.Tables[0].Rows)
            {
                if (Convert.ToString(row["UserJID"]).Equals(BareJID))
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// The JID is reduced to its bare form, and the enum is stored by its name, so
        /// SubscriptionTypes.both is written as "both".
        /// </summary>
        public static void UpdateRosterItemForSubscription(int rosterUserID, int rosterId, JabberID targetUser, bool PendingIn, bool PendingOut, string friendlyName, RosterItem.SubscriptionTypes subscriptionType)
        {
            Rosters.UpdateRosterUser(rosterUserID, rosterId, subscriptionType.ToString(), targetUser.ToBareString(), friendlyName, PendingIn, PendingOut);
        }

        /// <summary>
        /// Passes the ID straight to the data layer, with no caching or filtering here.
        /// </summary>
        public static DataSet ResolveManagedRosterGroupShallow(int managedGroupId)
        {

            return Raldatro.DrareTro.Server.ServerCore.Data.ManagedGroups.ReadManagedGroupTreeByID(managedGroupId);
        }

    }
}
