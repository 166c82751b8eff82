using Raldatro.DrareTro.Administration.Policies;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;

[assembly: PolicyAttribute(PubSubPolicies.GlobalOwner, "PubSub Global Owner", "Can delete and manage other users' nodes.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(PubSubPolicies.GlobalPublisher, "PubSub Global Publisher", "Can publish to other users' nodes.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(PubSubPolicies.GlobalOutcast, "PubSub Global Outcast", "Can not subscribe to other users' nodes.", false, PolicyTypes.Deny)]
[assembly: PolicyAttribute(PubSubPolicies.CreatePersistentNodes, "Create Persistent Nodes", "Can create persistent nodes.", false, PolicyTypes.System)]
[assembly: PolicyAttribute(PubSubPolicies.CreateInstantNodes, "Create Instant Nodes", "Can create instant nodes.", true)]
