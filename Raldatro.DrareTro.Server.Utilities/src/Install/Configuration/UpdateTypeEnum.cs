/*
 * Kinds of update an install run can perform, from configuration-only through fresh install.
 */
using System;

namespace Raldatro.DrareTro.Server.Utilities.Install.Configuration {
    [Serializable]
    public enum UpdateTypeEnum {
        ConfigUpdateRequired,
        DatabaseUpdateRequired,
        ConfigAndDatabaseUpdateRequired,
        FreshInstall,
        ReInstall
    }
}
