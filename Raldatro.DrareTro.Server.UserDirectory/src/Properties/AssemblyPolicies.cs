using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.UserDirectory;

[assembly: PolicyAttribute(UserDirectoryPolicies.Directory_Searching, "Search User Directory", "Can search the user directory.", true)]
