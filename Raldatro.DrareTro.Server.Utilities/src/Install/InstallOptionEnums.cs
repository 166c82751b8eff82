/*
 * Choices for the user directory backing the server and, for LDAP, which directory flavour is
 * configured.
 */
using System;

namespace Raldatro.DrareTro.Server.Utilities.Install
{
    [Serializable]
    public enum UserManagerEnum {
        ActiveDirectory,
        NT,
        LDAP,
        DrareTro,
        Other
    }

    [Serializable]
    public enum LDAPConfigurationType {
        ActiveDirectory = 0,
        eDirectory = 1,
        SunONE = 2,
        Custom = 3,
    }
}
