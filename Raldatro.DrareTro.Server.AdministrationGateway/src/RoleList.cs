using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.AdministrationGateway
{
	/// <summary>
	/// This class provides access to the Draretro Security Roles
	/// on an individual domain.
	/// </summary>
	public class RoleList
	{
        /// <summary>
        /// An empty constructor.  This class only shows static methods.
        /// </summary>
        public RoleList() { }

        /// <summary>
        /// This method provides the available draretro security roles on a given domain.
        /// </summary>
        /// <param name="sm">A SessionManager reference.</param>
        /// <param name="domain">The domain to check.</param>
        /// <returns>An array of strings with role names.</returns>
        public static string[] SecurityRoles(SessionManager sm, string domain)
		{
			// The configuration is chosen by domain name here, unlike the commands, which choose
			// it by socket.
			UserManagerConfig  config = sm.GetUserManagerConfig(domain);
            // Returns whatever the user manager holds for that domain, with no capability check.
            return config.UserManagerInstance.GetAllRoles();
		}
	}
}
