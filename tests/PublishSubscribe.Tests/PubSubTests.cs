using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Core.PublishSubscribe.Message;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class PubSubServer : IDisposable
{
    public readonly TestServer Server;
    public PubSubServer()
    {
        Server = new TestServer(26222, "draretro_pubsub");
        foreach (string user in new[] { "alice", "bob", "carol" })
            Server.Register(user, "secret");
    }
    public void Dispose() { Server.Dispose(); }
}

public class PubSubTests : IClassFixture<PubSubServer>
{
    static readonly JabberID Service = new JabberID("pubsub.localhost");
    readonly TestServer _server;
    public PubSubTests(PubSubServer f) { _server = f.Server; }

    // Sends a request and waits for its answer; an error answer throws its exception.
    static Packet Send(Session s, Packet p) { return s.EndSend(s.BeginSend(p, 10000, null)); }

    // Logs in and comes online, as a client does; returns once the server has its presence.
    Session Login(string user)
    {
        Session s = _server.Login(user, "secret", Guid.NewGuid().ToString("N"));
        var online = new ManualResetEvent(false);
        s.AddHandler(null, typeof(PresencePacket), p => online.Set(), true);
        s.SendAndForget(new AvailableRequest());
        Assert.True(online.WaitOne(10000));
        return s;
    }

    string NewNode(Session owner)
    {
        string id = "node" + Guid.NewGuid().ToString("N");
        Assert.IsType<CreateNodeResponse>(Send(owner, new CreateNamedNodeRequest(Service, id)));
        return id;
    }

    // Creates a named node with the default configuration form, the given fields changed.
    string NewNode(Session owner, params string[] fieldsAndValues)
    {
        DataForm form = ((DefaultNodeConfigurationFormResponse)Send(owner, new DefaultNodeConfigurationFormRequest(Service, PubSubNodeTypesEnum.LeafNode))).ConfigurationForm;
        for (int i = 0; i < fieldsAndValues.Length; i += 2) form.Fields[fieldsAndValues[i]].Value = fieldsAndValues[i + 1];
        string id = "node" + Guid.NewGuid().ToString("N");
        Assert.IsType<CreateNodeResponse>(Send(owner, new CreateNamedNodeRequest(Service, id, form.CreateSubmitForm())));
        return id;
    }

    string Subscribe(Session s, string node)
    {
        var r = Assert.IsType<NodeSubscribeResponse>(Send(s, new NodeSubscribeRequest(Service, node, s.ClientJID.BareJID)));
        Assert.Equal(PubSubSubscriptionStatesEnum.subscribed, r.Affiliation.Subscription);
        return r.Affiliation.SubscriptionId;
    }

    PubSubItem Item(string id, string text)
    {
        var doc = new XmlDocument();
        XmlElement e = doc.CreateElement("entry", "urn:test");
        e.InnerText = text;
        var item = new PubSubItem(id);
        item.EventItemPayloadCollection.Add(new PubSubItemPayload(e));
        return item;
    }

    void Publish(Session s, string node, params PubSubItem[] items)
    {
        var p = new PublishItemRequest(Service, node);
        foreach (var i in items) p.Items.Add(i);
        Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(s, p));
    }

    [Fact]
    public void InstantNodeIsCreatedWithAnIdTheServerChooses()
    {
        using (Session alice = Login("alice"))
        {
            var r = Assert.IsType<CreateNodeResponse>(Send(alice, new CreateInstantNodeRequest(Service)));
            Assert.False(string.IsNullOrEmpty(r.NodeID));
            Assert.IsType<ExistingNodeConfigurationFormResponse>(Send(alice, new ExistingNodeConfigurationFormRequest(Service, r.NodeID)));
        }
    }

    [Fact]
    public void NamedNodeIsCreatedAndADuplicateRefused()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice);
            Assert.Throws<ConflictPacketException>(() => Send(bob, new CreateNamedNodeRequest(Service, node)));
        }
    }

    [Fact]
    public void ConfigurationFormsAreReadAndTheNodeConfigured()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            var d = Assert.IsType<DefaultNodeConfigurationFormResponse>(Send(alice, new DefaultNodeConfigurationFormRequest(Service, PubSubNodeTypesEnum.LeafNode)));
            Assert.Equal("10", d.ConfigurationForm.Fields["pubsub#max_items"].Value.ToString());
            string node = NewNode(alice);

            DataForm form = Assert.IsType<ExistingNodeConfigurationFormResponse>(Send(alice, new ExistingNodeConfigurationFormRequest(Service, node))).ConfigurationForm;
            form.Fields["pubsub#max_items"].Value = "3";
            form.Fields["pubsub#notify_retract"].Value = true;
            Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(alice, new ConfigureNodeRequest(Service, node, form.CreateSubmitForm())));

            form = Assert.IsType<ExistingNodeConfigurationFormResponse>(Send(alice, new ExistingNodeConfigurationFormRequest(Service, node))).ConfigurationForm;
            Assert.Equal("3", form.Fields["pubsub#max_items"].Value.ToString());
            Assert.Equal("True", form.Fields["pubsub#notify_retract"].Value.ToString());
            Assert.Throws<ForbiddenPacketException>(() => Send(bob, new ExistingNodeConfigurationFormRequest(Service, node)));
        }
    }

    [Fact]
    public void SubscriberSubscribesAndUnsubscribes()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice);
            string subid = Subscribe(bob, node);
            Assert.False(string.IsNullOrEmpty(subid));

            Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(bob, new NodeUnSubscribeRequest(Service, node, bob.ClientJID.BareJID, subid)));
            Assert.Throws<UnexpectedRequestPacketException>(() => Send(bob, new NodeUnSubscribeRequest(Service, node, bob.ClientJID.BareJID, subid)));
        }
    }

    [Fact]
    public void PublishedItemReachesEachSubscriber()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        using (Session carol = Login("carol"))
        {
            string node = NewNode(alice);
            var got = new List<ItemsEventNotificationMessage>();
            var each = new CountdownEvent(2);
            foreach (Session s in new[] { bob, carol })
            {
                Subscribe(s, node);
                s.AddHandler(typeof(ItemsEventNotificationMessage), p => { lock (got) got.Add((ItemsEventNotificationMessage)p); each.Signal(); });
            }

            Publish(alice, node, Item("first", "hello"));

            Assert.True(each.Wait(10000));
            foreach (var m in got)
            {
                Assert.Equal(node, m.NodeID);
                PubSubItem i = Assert.Single(m.Items.Cast<PubSubItem>());
                Assert.Equal("first", i.ItemID);
            }
        }
    }

    [Fact]
    public void SubscriberGetsTheItems()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice);
            string subid = Subscribe(bob, node);
            Publish(alice, node, Item("a", "one"), Item("b", "two"));

            var r = Assert.IsType<GetNodeItemsResponse>(Send(bob, new GetNodeItemsRequest(Service, node, subid)));
            Assert.Equal(new[] { "a", "b" }, Ids(r.Items));

            // Under the open model a user with no affiliation publishes too.
            string open = NewNode(alice, "pubsub#publish_model", "open");
            Publish(bob, open, Item("c", "three"));
            r = Assert.IsType<GetNodeItemsResponse>(Send(bob, new GetNodeItemsRequest(Service, open, Subscribe(bob, open))));
            Assert.Equal(new[] { "c" }, Ids(r.Items));
        }
    }

    static string[] Ids(PubSubItemCollection items)
    {
        var ids = new List<string>();
        foreach (PubSubItem i in items) ids.Add(i.ItemID);
        ids.Sort();
        return ids.ToArray();
    }

    [Fact]
    public void OwnerGetsAndSetsAffiliationsAndANonOwnerIsRefused()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice);
            var set = new SetAffiliationsForNodeRequest(node, Service);
            set.AffiliatedEntities.Add(new AffiliatedEntity { JID = new JabberID("bob@localhost"), Affiliation = PubSubNodeAffiliationsEnum.Publisher, HasAffiliation = true });
            Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(alice, set));

            var r = Assert.IsType<GetAffiliationsForNodeResponse>(Send(alice, new GetAffiliationsForNodeRequest(Service, node)));
            var found = new Dictionary<string, PubSubNodeAffiliationsEnum>();
            foreach (AffiliatedEntity e in r.AffiliatedEntities) found[e.JID.ToString()] = e.Affiliation;
            Assert.Equal(PubSubNodeAffiliationsEnum.Owner, found["alice@localhost"]);
            Assert.Equal(PubSubNodeAffiliationsEnum.Publisher, found["bob@localhost"]);

            Assert.Throws<ForbiddenPacketException>(() => Send(bob, new GetAffiliationsForNodeRequest(Service, node)));
            Assert.Throws<ForbiddenPacketException>(() => Send(bob, set));
        }
    }

    [Fact]
    public void OwnerDeletesAnItem()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice, "pubsub#notify_retract", "1");
            string subid = Subscribe(bob, node);
            Publish(alice, node, Item("a", "one"), Item("b", "two"));
            DeleteEventNotificationMessage told = null;
            var retracted = new ManualResetEvent(false);
            bob.AddHandler(typeof(DeleteEventNotificationMessage), p => { told = (DeleteEventNotificationMessage)p; retracted.Set(); });

            var del = new DeleteNodeItemRequest(Service, node);
            del.ItemsToDelete.Add("a");
            Assert.Throws<NotAuthorizedPacketException>(() => Send(bob, del));
            Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(alice, del));

            Assert.True(retracted.WaitOne(10000));
            Assert.Equal("a", Assert.Single(told.Items.Cast<PubSubItem>()).ItemID);
            var r = Assert.IsType<GetNodeItemsResponse>(Send(bob, new GetNodeItemsRequest(Service, node, subid)));
            Assert.Equal(new[] { "b" }, Ids(r.Items));
        }
    }

    [Fact]
    public void OwnerPurgesTheNode()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice);
            string subid = Subscribe(bob, node);
            Publish(alice, node, Item("a", "one"));
            var purged = new ManualResetEvent(false);
            bob.AddHandler(typeof(PurgeEventNotificationMessage), p => purged.Set());
            Assert.Throws<NotAuthorizedPacketException>(() => Send(bob, new DeleteAllNodeItemsRequest(Service, node)));

            Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(alice, new DeleteAllNodeItemsRequest(Service, node)));

            Assert.True(purged.WaitOne(10000));
            var r = Assert.IsType<GetNodeItemsResponse>(Send(bob, new GetNodeItemsRequest(Service, node, subid)));
            Assert.Empty(r.Items);
        }
    }

    [Fact]
    public void OwnerDeletesTheNode()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice, "pubsub#notify_delete", "1");
            Subscribe(bob, node);
            var deleted = new ManualResetEvent(false);
            bob.AddHandler(typeof(DeleteNodeEventNotificationMessage), p => { if (((DeleteNodeEventNotificationMessage)p).NodeID == node) deleted.Set(); });
            Assert.Throws<NotAuthorizedPacketException>(() => Send(bob, new DeleteNodeAsOwnerRequest(Service, node)));

            Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(alice, new DeleteNodeAsOwnerRequest(Service, node)));

            Assert.True(deleted.WaitOne(10000));
            Assert.Throws<ItemNotFoundPacketException>(() => Send(alice, new ExistingNodeConfigurationFormRequest(Service, node)));
        }
    }

    [Fact]
    public void AffiliationsDecideWhoMayPublishAndSubscribe()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice);
            Assert.Throws<NotAuthorizedPacketException>(() => Publish(bob, node, Item("x", "no")));

            SetAffiliation(alice, node, "bob@localhost", PubSubNodeAffiliationsEnum.Publisher);
            Publish(bob, node, Item("x", "yes"));

            SetAffiliation(alice, node, "bob@localhost", PubSubNodeAffiliationsEnum.Outcast);
            Assert.Throws<NotAuthorizedPacketException>(() => Send(bob, new NodeSubscribeRequest(Service, node, bob.ClientJID.BareJID)));
            Assert.Throws<ForbiddenPacketException>(() => SetAffiliation(alice, node, "alice@localhost", PubSubNodeAffiliationsEnum.Member));
        }
    }

    [Fact]
    public void SettingAnAffiliationToTheTypeItHasLeavesOneAffiliation()
    {
        using (Session alice = Login("alice"))
        {
            string node = NewNode(alice);
            SetAffiliation(alice, node, "bob@localhost", PubSubNodeAffiliationsEnum.Publisher);
            SetAffiliation(alice, node, "bob@localhost", PubSubNodeAffiliationsEnum.Publisher);

            var r = Assert.IsType<GetAffiliationsForNodeResponse>(Send(alice, new GetAffiliationsForNodeRequest(Service, node)));
            Assert.Single(r.AffiliatedEntities.Cast<AffiliatedEntity>(), e => e.JID.ToString() == "bob@localhost");
        }
    }

    void SetAffiliation(Session owner, string node, string jid, PubSubNodeAffiliationsEnum affiliation)
    {
        var set = new SetAffiliationsForNodeRequest(node, Service);
        set.AffiliatedEntities.Add(new AffiliatedEntity { JID = new JabberID(jid), Affiliation = affiliation, HasAffiliation = true });
        Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(owner, set));
    }

    [Fact]
    public void OwnerSubscribesAnotherUserThroughTheAffiliations()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice);
            var set = new SetAffiliationsForNodeRequest(node, Service);
            var bobs = new AffiliatedEntity { JID = new JabberID("bob@localhost"), Subscription = PubSubSubscriptionStatesEnum.Subscribed, HasSubscription = true, SubscriptionId = "bobs" };
            set.AffiliatedEntities.Add(bobs);
            Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(alice, set));
            Publish(alice, node, Item("a", "one"));

            Assert.Equal(new[] { "a" }, Ids(((GetNodeItemsResponse)Send(bob, new GetNodeItemsRequest(Service, node, "bobs"))).Items));

            bobs.Subscription = PubSubSubscriptionStatesEnum.Pending;
            Assert.IsType<Raldatro.DrareTro.Core.IQ.IQResultResponse>(Send(alice, set));
            Assert.Throws<BadRequestPacketException>(() => Send(bob, new GetNodeItemsRequest(Service, node, "bobs")));
        }
    }

    [Fact]
    public void ItemsAreGotByIdOrByCountAndOnlyWithTheSubscription()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice);
            string subid = Subscribe(bob, node);
            Publish(alice, node, Item("a", "one"));
            Publish(alice, node, Item("b", "two"));
            Publish(alice, node, Item("c", "three"));

            var byId = new GetNodeItemsRequest(Service, node, subid);
            byId.Items.Add("a");
            var a = Assert.Single(((GetNodeItemsResponse)Send(bob, byId)).Items.Cast<PubSubItem>());
            Assert.Equal("one", a.EventItemPayloadCollection.Cast<PubSubItemPayload>().Single().Payload.InnerText);
            Assert.Equal(new[] { "b", "c" }, Ids(((GetNodeItemsResponse)Send(bob, new GetNodeItemsRequest(Service, node, subid, 2))).Items));
            Assert.Throws<ItemNotFoundPacketException>(() => Send(alice, new GetNodeItemsRequest(Service, node, subid)));
        }
    }

    [Fact]
    public void DefaultConfigurationOfACollectionNodeIsTheNodeConfigurationForm()
    {
        using (Session alice = Login("alice"))
        {
            var r = Assert.IsType<DefaultNodeConfigurationFormResponse>(Send(alice, new DefaultNodeConfigurationFormRequest(Service, PubSubNodeTypesEnum.CollectionNode)));
            Assert.Equal("http://jabber.org/protocol/pubsub#node_config", r.ConfigurationForm.Fields["FORM_TYPE"].Value.ToString());
        }
    }

    [Fact]
    public void NewSubscriberIsSentTheLastItemWhenTheNodeAsksForIt()
    {
        using (Session alice = Login("alice"))
        using (Session bob = Login("bob"))
        {
            string node = NewNode(alice, "pubsub#send_item_subscribe", "1");
            Publish(alice, node, Item("a", "one"));
            // The items come as a result of their own, which the client reads as a get-items answer.
            var sent = new GetNodeItemsResponse();
            var arrived = new ManualResetEvent(false);
            bob.AddHandler(typeof(Raldatro.DrareTro.Core.IQ.IQResultResponse), p => { if (p.GetXML().Contains("<items ")) { sent.LoadXML(p.GetXML()); arrived.Set(); } });

            string subid = Subscribe(bob, node);

            Assert.True(arrived.WaitOne(10000));
            Assert.Equal(subid, sent.SubscriptionId);
            Assert.Equal(new[] { "a" }, Ids(sent.Items));
        }
    }
}
