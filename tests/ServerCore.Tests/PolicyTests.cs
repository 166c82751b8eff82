using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
using Xunit;

public class PolicyTests
{
    private static DrareTroPrincipal User(params string[] roles)
    {
        return new DrareTroPrincipal(new DrareTroIdentity(new JabberID("user", "localhost", string.Empty)), roles);
    }

    [Fact]
    public void PolicyWithoutRolesFollowsItsDefault()
    {
        // With no roles attached, the policy's default decides, whatever roles the user holds.
        Assert.True(new Policy("p", "P", "d", true).CanUserPerformPolicy(User()));
        Assert.False(new Policy("p", "P", "d", false).CanUserPerformPolicy(User("admins")));
    }

    [Fact]
    public void PolicyWithRolesAllowsOnlyTheirMembers()
    {
        // Once a role is attached, a default of true no longer admits users without it. One
        // matching role among several is enough.
        var policy = new Policy("p", "P", "d", true);
        policy.AddRole("admins");

        Assert.True(policy.CanUserPerformPolicy(User("users", "admins")));
        Assert.False(policy.CanUserPerformPolicy(User("users")));
    }
}
