/*
 * Dictionary of Role objects keyed by string; FriendlyNames copies each role's friendly name into
 * a new array, in the dictionary's enumeration order.
 */
using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    public class Roles : Dictionary<string , Role >
    {
        
        public Roles()
        {
            
        }

        public string[] FriendlyNames
        {
            get
            {
                List<string> roles = new List<string>();
                foreach( Role role in this.Values)
                {
                    roles.Add(role.FriendlyName);
                }
                return roles.ToArray();
            }
        }
    }
}
