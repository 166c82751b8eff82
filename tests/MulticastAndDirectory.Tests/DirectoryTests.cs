using System;
using System.Linq;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Search;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Xunit;

public class DirectoryTests : IClassFixture<DirectoryTests.Server>
{
    // A database of its own holds four users; the domain's configuration gives the directory_searching policy to one
    // role only, and the searcher is put in it as the admin gateway's command does.
    public class Server : IDisposable
    {
        /// <summary>
        /// Names begin with this tag. Searching "u" + "m" matches the three "m" users and not the
        /// "x" one.
        /// </summary>
        public readonly string Tag = "u";
        /// <summary>
        /// Inserts the policy right after the domain's opening tag. If the configuration doesn't
        /// contain that exact tag, nothing is replaced and no role gets the policy.
        /// </summary>
        public readonly TestServer S = new TestServer(26323, "draretro_mcdir_dir", "Core", x => x.Replace("<domain name=\"localhost\" maxauthretries=\"3\">", "<domain name=\"localhost\" maxauthretries=\"3\"><policy name=\"directory_searching\"><role name=\"Directory Searchers\" /></policy>"));
        public readonly Session Searcher, Other;
        public Server()
        {
            for (int i = 0; i < 3; i++) S.Register(Tag + "m" + i, "pw");
            S.Register(Tag + "x", "pw");
            // The role is made and given in the running process, after the accounts exist.
            UserManager users = SessionManager.Instance.GetUserManager("localhost");
            users.AddRole(new Role("Directory Searchers", "localhost"));
            users.AddUserRole(new JabberID(Tag + "m0@localhost"), "Directory Searchers");
            Searcher = S.Login(Tag + "m0", "pw");
            Other = S.Login(Tag + "x", "pw");
        }
        public void Dispose() { S.Dispose(); }
    }

    static readonly JabberID Directory = new JabberID("users.localhost");
    readonly Server _f;
    public DirectoryTests(Server f) { _f = f; }

    static Packet Ask(Session session, Packet request) { return session.EndSend(session.BeginSend(request)); }

    DataResult Search(Session s, string userName)
    {
        var request = new SearchRequest(Directory);
        var form = new DataSubmit();
        form.Fields.Add(new TextSingleField("User Name", "userName", false, userName, ""));
        request.AddExtension(form);
        Packet answer = Ask(s, request);
        return (DataResult)answer.Extensions[typeof(DataResult)];
    }

    [Fact]
    public void SearchFormOffersTheUserNameAndGroupFields()
    {
        Packet answer = Ask(_f.Searcher, new SearchInfoRequest(Directory));
        var form = (DataForm)answer.Extensions[typeof(DataForm)];
        Assert.Equal(new[] { "role", "userName" }, form.Fields.Cast<DataField>().Select(f => f.Var).ToArray());
    }

    [Fact]
    public void SearchByUserNameFindsRegisteredUsers()
    {
        DataResult result = Search(_f.Searcher, _f.Tag + "m");
        // Sorted so the check doesn't depend on the order the directory returns.
        string[] found = result.Items.Cast<DataItem>().Select(i => Convert.ToString(i.Fields["jid"].Value)).OrderBy(j => j).ToArray();
        Assert.Equal(new[] { _f.Tag + "m0@localhost", _f.Tag + "m1@localhost", _f.Tag + "m2@localhost" }, found);
    }

    [Fact]
    public void SearchWithoutMatchFindsNone()
    {
        DataResult result = Search(_f.Searcher, _f.Tag + "nobody");
        // An empty result form reads back as one item without fields.
        Assert.DoesNotContain(result.Items.Cast<DataItem>(), i => i.Fields.Count > 0);
    }

    [Fact]
    public void DiscoItemsListUsersByPage()
    {
        var request = new DiscoveryItemsRequest(Directory);
        // The two requests differ only in the last argument. The checks expect two items on the
        // first page and the database's four users across both.
        request.AddExtension(new RecordLimitAndPagingExtension(100, 2, 1));
        var first = (DiscoveryItemsResponse)Ask(_f.Searcher, request);
        request = new DiscoveryItemsRequest(Directory);
        request.AddExtension(new RecordLimitAndPagingExtension(100, 2, 2));
        var second = (DiscoveryItemsResponse)Ask(_f.Searcher, request);

        string[] listed = first.Items.Cast<DiscoveryItem>().Concat(second.Items.Cast<DiscoveryItem>()).Select(i => i.Node).ToArray();
        Assert.Equal(2, first.Items.Count);
        Assert.Equal(4, listed.Distinct().Count());
    }

    [Fact]
    public void UserWithoutThePolicyIsRefused()
    {
        // Other is not in the role that holds directory_searching.
        Assert.Throws<NotAuthorizedPacketException>(() => Ask(_f.Other, new SearchInfoRequest(Directory)));
        Assert.Throws<NotAuthorizedPacketException>(() => Search(_f.Other, _f.Tag));
    }
}
