using System;
using System.Data;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Xunit;

public class RoutingTests
{
    /// <summary>
    /// Columns are named as the cache reads them. Each row supplies priority, resource JID and
    /// status, and the rest are fixed.
    /// </summary>
    private static DataTable Resources(params object[][] rows)
    {
        var t = new DataTable();
        foreach (var c in new[] { "ServerID", "ServerName", "Priority", "UserResourceJID", "LastPresencePacketXML", "LastActivityTime", "ResourceStatusID" })
            t.Columns.Add(c);
        foreach (var r in rows)
            t.Rows.Add(1, "s", r[0], r[1], "", DateTime.Now, r[2]);
        return t;
    }

    [Fact]
    public void MessageGoesToTheHighestPriorityResource()
    {
        var resources = new UserResourcesCache.UserResources(Resources(
            new object[] { 1, "user@localhost/home", Constants.AvailableResourceStatus },
            new object[] { 5, "user@localhost/work", Constants.UnAvailableResourceStatus }));

        var target = resources.GetHighestPriorityResource();

        // Priority outranks availability: the unavailable resource at priority 5 beats the
        // available one at priority 1. Any resource row counts as online.
        Assert.Equal("user@localhost/work", target.fullResourceJID.ToString());
        Assert.False(target.IsAvailable);
        Assert.True(resources.IsUserOnline());
    }

    [Fact]
    public void UserWithoutResourcesIsOffline()
    {
        // With no rows the result is null, not an exception.
        var resources = new UserResourcesCache.UserResources(Resources());

        Assert.False(resources.IsUserOnline());
        Assert.Null(resources.GetHighestPriorityResource());
    }
}
