using System;
using System.Data.Common;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
    /// <summary>
    /// Oracle database step from 21 to 22; it runs a single script from the Oracle change-script
    /// directory.
    /// </summary>
    class OracleDatabase21to22 : DatabaseUpdateStep
    {
        public OracleDatabase21to22()
            :base(
                new Version(21, 0, 0, 0),
                new Version(22, 0, 0, 0), 
                new string[]
                { Path.Combine(OracleDatabaseInstaller.ChangeScriptDirectory,
                "Draretro Server Oracle 9i Database Upgrade 2.1 to 2.2.sql") }
            )
        {
        }

    }
}
