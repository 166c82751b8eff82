/*
 * Dictionary of User objects keyed by string, with no added behavior.
 */
using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    public class Users : System.Collections.Generic.Dictionary<string, User>
    {
        public Users() { }
    }
}
