using Raldatro.DrareTro.Administration.Policies;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;

[assembly: PolicyAttribute(ServerCorePolicies.Policies_DenyLogin, "Deny Login", "Is refused at login.", false, PolicyTypes.Deny)]
[assembly: PolicyAttribute(ServerCorePolicies.Policies_CanRetrieveManagedRosters, "Retrieve Managed Groups", "Can retrieve the partial rosters of managed groups.", true)]
[assembly: PolicyAttribute(ServerCorePolicies.Policies_CanBroadcastToManagedGroups, "Broadcast to Managed Groups", "Can broadcast a message to managed groups.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(ServerCorePolicies.Policies_CanBroadcastToAllGroupResources, "Broadcast to All Group Resources", "Can broadcast a message to every resource of a group.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(ServerCorePolicies.Policies_AdminBroadcastMembers, "Broadcast Members Administrator", "Receives the group member rosters a broadcast retrieves.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(ServerCorePolicies.Policies_ChangeUserPasswords, "Change User Passwords", "Can change other users' passwords.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(ServerCorePolicies.S2SConnections_Enumerate, "Enumerate Server Connections", "Can list the server-to-server connections.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(ServerCorePolicies.Logging_Disable, "Disable Logging", "Packets are not logged, even where logging is enabled.", false)]
[assembly: PolicyAttribute(ServerCorePolicies.Logging_Enable, "Enable Logging", "Packets are logged where the domain logs them.", true)]
