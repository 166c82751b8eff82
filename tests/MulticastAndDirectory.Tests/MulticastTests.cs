using System;
using System.Collections.Concurrent;
using System.Linq;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MulticastTests : IClassFixture<MulticastTests.Server>
{
    static readonly JabberID Service = new JabberID("multicast.localhost");

    /// <summary>A logged-in user who has sent its initial presence, with what it receives.</summary>
    public class User
    {
        public readonly string Name;
        public readonly JabberID Jid;
        public readonly Session Session;
        readonly BlockingCollection<Packet> _inbox = new BlockingCollection<Packet>();

        public User(TestServer server, string name)
        {
            Name = name;
            Jid = new JabberID(name + "@localhost");
            Session = server.Login(name, "pw");
            // Every packet is queued. The handler is added before presence goes out so the
            // presence coming back isn't missed.
            Session.AddHandler(null, typeof(Packet), p => _inbox.Add(p), null, true);
            Session.SendAndForget(new AvailableRequest());
            // Returns only once the user's own presence has come back.
            Next<PresencePacket>(p => p.From.UserName == name);
        }

        /// <summary>The next packet of type T that matches, within 10 s.</summary>
        public T Next<T>(Func<T, bool> match) where T : Packet
        {
            Packet p;
            // Each take waits up to 10 s, so steady unrelated traffic can stretch the wait.
            // Packets that don't match are dropped and no later Next sees them.
            while (_inbox.TryTake(out p, 10000))
                if (p is T && match((T)p)) return (T)p;
            throw new System.TimeoutException(Name + " received no " + typeof(T).Name);
        }
    }

    public class Server : IDisposable
    {
        public readonly TestServer S = new TestServer(26322, "draretro_mcdir");
        public readonly User Alice, Bob, Carol, Dave;
        public Server()
        {
            // Erin is registered but never logged in here, so she is offline for the storage test.
            foreach (string name in new[] { "alice", "bob", "carol", "dave", "erin" }) S.Register(name, "pw");
            Alice = new User(S, "alice");
            Bob = new User(S, "bob");
            Carol = new User(S, "carol");
            Dave = new User(S, "dave");
        }
        public void Dispose() { S.Dispose(); }
    }

    readonly Server _f;
    public MulticastTests(Server f) { _f = f; }

    static Address To(AddressTypeEnum type, User user) { return new Address { AddressType = type, Jid = user.Jid }; }

    static T Addressed<T>(T stanza, params Address[] addresses) where T : Packet
    {
        stanza.AddExtension(new ExtendedStanzaAddressingExtension(addresses));
        return stanza;
    }

    static Addresses AddressesOf(Packet p)
    {
        return ((ExtendedStanzaAddressingExtension)p.Extensions[ExtendedStanzaAddressingExtension.CachedType]).Addresses;
    }

    [Fact]
    public void MessageReachesToCcAndBccAddresseesAndHidesTheBccAddresses()
    {
        _f.Alice.Session.SendAndForget(Addressed(new NormalMessagePacket(Service, "to all"),
            To(AddressTypeEnum.To, _f.Bob), To(AddressTypeEnum.Cc, _f.Carol), To(AddressTypeEnum.BccAddress, _f.Dave)));

        foreach (User user in new[] { _f.Bob, _f.Carol, _f.Dave })
        {
            MessagePacket got = user.Next<MessagePacket>(m => m.Body == "to all");
            // Copies carry the original sender's full address, not the service's.
            Assert.Equal("alice@localhost/test", got.From.ToString());
            // Dave's bcc address must appear in no copy, his own included.
            Assert.DoesNotContain(AddressesOf(got), a => a.Jid != null && a.Jid.Equals(_f.Dave.Jid));
            Assert.Contains(AddressesOf(got), a => a.AddressType == AddressTypeEnum.Cc && a.Jid.Equals(_f.Carol.Jid));
        }
    }

    [Fact]
    public void BccListedFirstIsNotShownToTheOtherAddressees()
    {
        _f.Alice.Session.SendAndForget(Addressed(new NormalMessagePacket(Service, "bcc first"),
            To(AddressTypeEnum.BccAddress, _f.Dave), To(AddressTypeEnum.To, _f.Bob)));

        // Dave's copy keeps one bcc entry; Bob's has none.
        Assert.Single(AddressesOf(_f.Dave.Next<MessagePacket>(m => m.Body == "bcc first")), a => a.AddressType == AddressTypeEnum.BccAddress);
        Assert.DoesNotContain(AddressesOf(_f.Bob.Next<MessagePacket>(m => m.Body == "bcc first")), a => a.AddressType == AddressTypeEnum.BccAddress);
    }

    [Fact]
    public void PresenceReachesEachAddressee()
    {
        _f.Alice.Session.SendAndForget(Addressed(new AvailableRequest(AvailableRequest.ShowValuesEnum.Away, "multicast away") { To = Service },
            To(AddressTypeEnum.To, _f.Bob), To(AddressTypeEnum.BccAddress, _f.Carol)));

        foreach (User user in new[] { _f.Bob, _f.Carol })
        {
            AvailableRequest got = user.Next<AvailableRequest>(p => p.Status == "multicast away");
            Assert.Equal("alice@localhost/test", got.From.ToString());
            Assert.DoesNotContain(AddressesOf(got), a => a.Jid != null && a.Jid.Equals(_f.Carol.Jid));
        }
    }

    [Fact]
    public void OfflineAddresseeGetsTheMessageFromOfflineStorage()
    {
        // Copies go out in address order: once Bob has his, Erin's is stored.
        _f.Alice.Session.SendAndForget(Addressed(new NormalMessagePacket(Service, "while away"),
            new Address { AddressType = AddressTypeEnum.To, Jid = new JabberID("erin@localhost") }, To(AddressTypeEnum.Cc, _f.Bob)));
        _f.Bob.Next<MessagePacket>(m => m.Body == "while away");

        // Erin logs in only after Bob's copy has arrived. Her login sends presence, which should
        // bring the stored copy.
        var erin = new User(_f.S, "erin");

        Assert.Equal("alice@localhost/test", erin.Next<MessagePacket>(m => m.Body == "while away").From.ToString());
    }
}
