using Raldatro.DrareTro.Administration.Policies;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;

[assembly: PolicyAttribute(MUCPolicies.GlobalOwner, "MUC Global Owner", "Is owner of every multi-user chat room.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(MUCPolicies.GlobalAdmin, "MUC Global Admin", "Is admin of every multi-user chat room.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(MUCPolicies.GlobalMember, "MUC Global Member", "Is member of every multi-user chat room.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(MUCPolicies.GlobalOutcast, "MUC Global Outcast", "Is barred from every multi-user chat room.", false, PolicyTypes.Deny)]
[assembly: PolicyAttribute(MUCPolicies.CreatePersistentRooms, "Create Persistent Rooms", "Can create and configure persistent multi-user chat rooms.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(MUCPolicies.CreateNonPersistentRooms, "Create Temporary Rooms", "Can create and configure temporary multi-user chat rooms.", true)]
