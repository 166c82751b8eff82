using System;

namespace Raldatro.DrareTro.Administration.Policies
{
    /// <summary>
    /// Represents the Type 
    /// </summary>
    public enum PolicyTypes
    {
        /// <summary>
        /// Grants what the policy describes.
        /// </summary>
        Allow,
        Deny,
        DRARETRO,
        System,
        JID
    }
}
