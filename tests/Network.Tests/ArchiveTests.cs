using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Xunit;

/// <summary>
/// The server with message logging on for its domain; the reports policy is mapped to the role Auditor and the
/// DisableLogging policy to the role Unlogged.
/// </summary>
public sealed class LoggingServer : IDisposable
{
    public const string Database = "draretro_net";
    public readonly TestServer Server = new TestServer(26040, Database, "Core", xml => xml
        .Replace("<PacketLogging message=\"False\"", "<PacketLogging message=\"True\"")
        .Replace("<UserManager ", "<policy name=\"reports_run\"><role name=\"Auditor\" /></policy>"
            + "<policy name=\"DisableLogging\"><role name=\"Unlogged\" /></policy><UserManager "));

    public void Dispose() { Server.Dispose(); }
}

public class ArchiveTests : IClassFixture<LoggingServer>
{
    readonly TestServer _server;
    public ArchiveTests(LoggingServer fixture) { _server = fixture.Server; }

    /// <summary>Creates a user's account, and gives it a role, through the data layer calls PostInstallCommand makes.</summary>
    static void CreateUser(string user, string role = null)
    {
        string jid = user + "@localhost";
        DateTime never = Raldatro.DrareTro.Server.ServerCore.Constants.NullDateValue;
        GatewayXMPPUsers.RegisterGatewayXMPPUserAccount(jid, "localhost", user, user, "pw",
            DigestMD5AuthMechanism.CreateUserRealmSecretHashAsHexString(user, "localhost", "pw"), string.Empty, never, never);
        if (role == null) return;
        if (Types.ReadRoleTypeByName(role, "localhost").Tables[0].Rows.Count == 0) Types.CreateRoleType(role, "localhost", true);
        DataRow roleType = Types.ReadRoleTypeByName(role, "localhost").Tables[0].Rows[0];
        XMPPUserRoles.CreateXMPPUserRole(jid, Convert.ToInt32(roleType["RoleTypeID"]), DateTime.Now);
    }

    /// <summary>Sends each message from one session to the other and waits for it to arrive from the sender.</summary>
    static void Send(Session from, Session to, params MessagePacket[] messages)
    {
        var inbox = new Inbox(to, typeof(MessagePacket));
        foreach (MessagePacket message in messages)
        {
            from.SendAndForget(message);
            inbox.Next<MessagePacket>(m => m.Body == message.Body && m.From.ToString() == from.ClientJID.ToString());
        }
    }

    static MessagePacket Broadcast(Session to, string body)
    {
        var message = new MessagePacket(to.ClientJID) { Body = body };
        message.Extensions.Add(new BroadcastExtension { Id = "id " + body, TemplateNodeID = "template " + body, Silent = true, Confirmation = false, CancelationRequest = false });
        return message;
    }

    static List<object[]> Rows(string sql, params object[] values)
    {
        var rows = new List<object[]>();
        using (var connection = new MySqlConnection("Server=localhost;Database=" + LoggingServer.Database + ";Uid=draretro;Pwd=draretro"))
        using (var command = new MySqlCommand(sql, connection))
        {
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            connection.Open();
            using (MySqlDataReader reader = command.ExecuteReader())
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
        }
        return rows;
    }

    // The packet's row with its type, thread, XML and from/to addresses, found by its body.
    const string PacketByBody = "SELECT p.PacketID, t.Name, p.Thread, x.XML, fb.PresentityName, f.Resource, tb.PresentityName, o.Resource, d.DomainName"
        + " FROM Packets p JOIN PacketTypes t ON t.PacketTypeID = p.PacketTypeID JOIN PacketXML x ON x.PacketID = p.PacketID"
        + " JOIN Presentities f ON f.PresentityID = p.FromPresentityID JOIN PresentityBase fb ON fb.PresentityBaseID = f.PresentityBaseID"
        + " JOIN Presentities o ON o.PresentityID = p.ToPresentityID JOIN PresentityBase tb ON tb.PresentityBaseID = o.PresentityBaseID"
        + " JOIN PresentityDomains d ON d.DomainID = tb.DomainID WHERE x.XML LIKE CONCAT('%<body>', @p0, '</body>%')";

    [Fact]
    public void LoggedMessagesLandInTheArchiveWithTheirAddressesAndExtensions()
    {
        string s = Guid.NewGuid().ToString("N").Substring(0, 6), a = "arca" + s, b = "arcb" + s, u = "arcu" + s;
        CreateUser(a);
        CreateUser(b);
        CreateUser(u, "Unlogged");
        DateTime stamp = DateTime.Now.AddMinutes(-5);
        using (Session alice = _server.Login(a, "pw"))
        using (Session bob = _server.Login(b, "pw"))
        using (Session unlogged = _server.Login(u, "pw"))
        {
            bob.SendAndForget(new AvailableRequest());
            var delayed = new MessagePacket(bob.ClientJID) { Body = "delayed " + s };
            delayed.Extensions.Add(new PacketDelayProperties { From = alice.ClientJID, Stamp = stamp, Reason = "composed offline" });
            Send(alice, bob, new MessagePacket(bob.ClientJID) { Body = "plain " + s, Thread = "thread " + s }, Broadcast(bob, "broadcast " + s), delayed);
            Send(unlogged, bob, new MessagePacket(bob.ClientJID) { Body = "unlogged " + s });
        }

        object[] plain = Assert.Single(Rows(PacketByBody, "plain " + s));
        Assert.Equal(new object[] { "message", "thread " + s, a, "test", b, "test", "localhost" },
            new[] { plain[1], plain[2], plain[4], plain[5], plain[6], plain[7], plain[8] });
        // The three packets share their from and to presentities.
        Assert.Equal(3, Rows("SELECT p.PacketID FROM Packets p JOIN Presentities f ON f.PresentityID = p.FromPresentityID"
            + " WHERE f.PresentityID = (SELECT FromPresentityID FROM Packets WHERE PacketID = @p0)", plain[0]).Count);
        Assert.Single(Rows("SELECT PresentityBaseID FROM PresentityBase WHERE PresentityName = @p0", a));
        Assert.Single(Rows("SELECT DomainID FROM PresentityDomains WHERE DomainName = 'localhost'"));

        object[] broadcast = Assert.Single(Rows(PacketByBody, "broadcast " + s));
        object[] extension = Assert.Single(Rows("SELECT t.Name, e.PacketExtensionIDAttribute, b.TemplateNodeID, b.Silent FROM PacketExtensions e"
            + " JOIN PacketExtensionTypes t ON t.PacketExtensionTypeID = e.PacketExtensionTypeID"
            + " JOIN PacketExtensionBroadcast b ON b.PacketExtensionID = e.PacketExtensionID WHERE e.PacketID = @p0", broadcast[0]));
        Assert.Equal(new object[] { "broadcast", "id broadcast " + s, "template broadcast " + s, true }, extension);

        object[] delay = Assert.Single(Rows("SELECT d.FromAddress, d.Reason, d.Stamp FROM PacketExtensions e"
            + " JOIN PacketExtensionDelay d ON d.PacketExtensionID = e.PacketExtensionID WHERE e.PacketID = @p0", Assert.Single(Rows(PacketByBody, "delayed " + s))[0]));
        Assert.Equal(new object[] { a + "@localhost/test", "composed offline" }, new[] { delay[0], delay[1] });
        Assert.Equal(stamp.ToString("yyyy-MM-dd HH:mm:ss"), ((DateTime)delay[2]).ToString("yyyy-MM-dd HH:mm:ss"));

        Assert.Empty(Rows(PacketByBody, "unlogged " + s));
        // Archiving leaves the process's configuration in place: a server started next still reads its connection strings.
        Assert.NotNull(System.Configuration.ConfigurationManager.ConnectionStrings["ArchiveEntities"]);
    }

    [Fact]
    public void AMessageWithAnExtensionTheArchiveHasNoTableForIsStillArchived()
    {
        string s = Guid.NewGuid().ToString("N").Substring(0, 6), a = "arca" + s, b = "arcb" + s;
        CreateUser(a);
        CreateUser(b);
        // A type row for the expiration extension, which has no table of its own.
        Rows("INSERT INTO PacketExtensionTypes (Name, xmlns, TypeName, TypeNamespace)"
            + " VALUES ('x', 'jabber:x:expire', 'PacketExpirationProperties', 'Raldatro.DrareTro.Core.Extensions')");
        using (Session alice = _server.Login(a, "pw"))
        using (Session bob = _server.Login(b, "pw"))
        {
            bob.SendAndForget(new AvailableRequest());
            var expiring = new MessagePacket(bob.ClientJID) { Body = "expiring " + s };
            expiring.Extensions.Add(new PacketExpirationProperties(300));
            Send(alice, bob, expiring);
        }

        object[] packet = Assert.Single(Rows(PacketByBody, "expiring " + s));
        Assert.Contains("jabber:x:expire", (string)packet[3]);
    }

    [Fact]
    public void AdminGatewayAnswersTheBroadcastHistoryAndAPacketsXml()
    {
        string s = Guid.NewGuid().ToString("N").Substring(0, 6), a = "arca" + s, b = "arcb" + s, auditor = "arcz" + s;
        CreateUser(a);
        CreateUser(b);
        CreateUser(auditor, "Auditor");
        using (Session alice = _server.Login(a, "pw"))
        using (Session bob = _server.Login(b, "pw"))
        {
            bob.SendAndForget(new AvailableRequest());
            Send(alice, bob, Broadcast(bob, "history " + s), new MessagePacket(bob.ClientJID) { Body = "not a broadcast " + s });
        }

        using (Session admin = _server.Login(auditor, "pw"))
        {
            // The history's search form and paging, as the admin library asks them of the logging node, for this template.
            var logging = new JabberID("logging", "administration.localhost", string.Empty);
            const string history = "administration.logging.history.get.ex";
            var info = (DiscoveryInfoResponse)admin.EndSend(admin.BeginSend(new DiscoveryInfoRequest(logging, history)));
            var form = (DataForm)info.Extensions[typeof(DataForm)];
            form.Fields["broadcastTemplateNodeID"].Value = "template history " + s;
            var request = new DatasetEnabledCommandRequest(history, logging);
            request.AddExtension(form.CreateSubmitForm());
            request.AddExtension(info.Extensions[typeof(RecordLimitAndPagingExtension)]);
            DataTable found = ((DatasetEnabledCommandResponse)admin.EndSend(admin.BeginSend(request))).Dataset.Tables[0];

            DataRow row = Assert.Single(found.Rows.Cast<DataRow>());
            Assert.Equal(new object[] { "Broadcast", a, b, true }, new[] { row["PacketType"], row["From"], row["To"], Convert.ToBoolean(row["Silent"]) });

            var xml = new DatasetEnabledCommandRequest("administration.logging.history.getpacketxml", logging);
            xml.Package.Add("packetid", Convert.ToInt32(row["PacketID"]));
            DataRow packet = Assert.Single(((DatasetEnabledCommandResponse)admin.EndSend(admin.BeginSend(xml))).Dataset.Tables[0].Rows.Cast<DataRow>());
            Assert.Equal(row["PacketID"], packet["PacketID"]);
            Assert.Contains("<body>history " + s + "</body>", (string)packet["XML"]);
        }
    }

    [Fact]
    public void BroadcastHistoryIsNarrowedByThreadAndByEitherUserOfAConversation()
    {
        string s = Guid.NewGuid().ToString("N").Substring(0, 6), a = "arca" + s, b = "arcb" + s, c = "arcc" + s, auditor = "arcz" + s;
        CreateUser(a);
        CreateUser(b);
        CreateUser(c);
        CreateUser(auditor, "Auditor");
        using (Session alice = _server.Login(a, "pw"))
        using (Session bob = _server.Login(b, "pw"))
        using (Session carol = _server.Login(c, "pw"))
        {
            alice.SendAndForget(new AvailableRequest());
            bob.SendAndForget(new AvailableRequest());
            // Three broadcasts of one template, one of them in a thread.
            MessagePacket fromBob = Broadcast(alice, "shared " + s);
            fromBob.Thread = "thread " + s;
            Send(alice, bob, Broadcast(bob, "shared " + s));
            Send(carol, bob, Broadcast(bob, "shared " + s));
            Send(bob, alice, fromBob);
        }

        using (Session admin = _server.Login(auditor, "pw"))
        {
            var logging = new JabberID("logging", "administration.localhost", string.Empty);
            const string history = "administration.logging.history.get.ex";
            var info = (DiscoveryInfoResponse)admin.EndSend(admin.BeginSend(new DiscoveryInfoRequest(logging, history)));
            // The senders and receivers of this template's broadcasts that the given fields pick.
            Func<string[], string[]> found = fields =>
            {
                var form = (DataForm)info.Extensions[typeof(DataForm)];
                form.Fields["broadcastTemplateNodeID"].Value = "template shared " + s;
                foreach (string name in new[] { "conversationThreadID", "primaryUserDomain", "primaryUserName", "primaryUserResource", "secondaryUserDomain", "secondaryUserName", "secondaryUserResource" })
                    form.Fields[name].Value = string.Empty;
                for (int i = 0; i < fields.Length; i += 2) form.Fields[fields[i]].Value = fields[i + 1];
                var request = new DatasetEnabledCommandRequest(history, logging);
                request.AddExtension(form.CreateSubmitForm());
                request.AddExtension(info.Extensions[typeof(RecordLimitAndPagingExtension)]);
                // An empty result comes back without a table.
                DataSet set = ((DatasetEnabledCommandResponse)admin.EndSend(admin.BeginSend(request))).Dataset;
                return set.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>()).Select(r => r["From"] + ">" + r["To"]).OrderBy(r => r).ToArray();
            };

            Assert.Equal(new[] { a + ">" + b, b + ">" + a, c + ">" + b }, found(new string[0]));
            // A user matches as sender or as receiver.
            Assert.Equal(new[] { a + ">" + b, b + ">" + a }, found(new[] { "primaryUserName", a }));
            Assert.Equal(new[] { c + ">" + b }, found(new[] { "primaryUserName", b, "secondaryUserName", c }));
            Assert.Equal(new[] { a + ">" + b, b + ">" + a }, found(new[] { "primaryUserDomain", "localhost", "primaryUserResource", "test", "secondaryUserName", a }));
            Assert.Empty(found(new[] { "primaryUserName", c, "secondaryUserResource", "elsewhere" }));
            Assert.Empty(found(new[] { "secondaryUserDomain", "peer.test" }));
            Assert.Equal(new[] { b + ">" + a }, found(new[] { "conversationThreadID", "thread " + s }));
        }
    }

    [Fact]
    public void PacketLoggingSwapsTheExcludedExtensionsForACacheReferenceAndKeepsTheIncludedOnes()
    {
        string s = Guid.NewGuid().ToString("N").Substring(0, 6), a = "arca" + s, b = "arcb" + s, auditor = "arcz" + s;
        CreateUser(a);
        CreateUser(b);
        CreateUser(auditor, "Auditor");
        using (Session alice = _server.Login(a, "pw"))
        using (Session bob = _server.Login(b, "pw"))
        {
            bob.SendAndForget(new AvailableRequest());
            var delayed = new MessagePacket(bob.ClientJID) { Body = "filtered " + s };
            delayed.Extensions.Add(new PacketDelayProperties { From = alice.ClientJID, Stamp = DateTime.Now, Reason = "composed offline" });
            delayed.Extensions.Add(new PacketExpirationProperties(300));
            Send(alice, bob, delayed);
        }
        object[] logged = Assert.Single(Rows("SELECT PacketAuditID, PacketXML FROM TBL_PACKET_LOGGING WHERE PacketXML LIKE CONCAT('%<body>', @p0, '</body>%')", "filtered " + s));

        // The delay extension is excluded; the expiration extension is excluded and included, and inclusion wins.
        Action<string> filtered = xml =>
        {
            Assert.DoesNotContain("composed offline", xml);
            Assert.Contains("<cached ns=\"jabber:x:delay\" id=\"" + logged[0] + "\"", xml);
            Assert.Contains("seconds=\"300\"", xml);
            Assert.DoesNotContain("<cached ns=\"jabber:x:expire\"", xml);
        };
        using (Session admin = _server.Login(auditor, "pw"))
        {
            var request = new DatasetEnabledCommandRequest("administration.logging.history.getpacketlogging", new JabberID("logging", "administration.localhost", string.Empty));
            request.Package.Add("PacketAuditID", Convert.ToInt32(logged[0]));
            request.Package.Add("includeExtensionsFilter", "jabber:x:expire");
            request.Package.Add("excludeExtensionsFilter", "jabber:x:delay|jabber:x:expire");
            filtered((string)Assert.Single(((DatasetEnabledCommandResponse)admin.EndSend(admin.BeginSend(request))).Dataset.Tables[0].Rows.Cast<DataRow>())["PacketXML"]);
        }

        // The Ex command's filter, on the same row.
        var set = new DataSet();
        set.Tables.Add().Columns.AddRange(new[] { new DataColumn("PacketAuditID", typeof(int)), new DataColumn("PacketXML", typeof(string)) });
        set.Tables[0].Rows.Add(logged);
        Raldatro.DrareTro.Server.AdministrationGateway.Logging.PacketHistoryLoggingCommandEx.FilterExtensions(set, "jabber:x:expire", "jabber:x:delay|jabber:x:expire");
        filtered((string)set.Tables[0].Rows[0]["PacketXML"]);
    }
}
