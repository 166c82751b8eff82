using System;
using System.Data.Common;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
    /// <summary>
    /// Oracle multi-user chat database step from 22 to 23, using one script from the Oracle
    /// change-script directory.
    /// </summary>
    class OracleMUCDatabase22to23 : DatabaseUpdateStep
    {
        public OracleMUCDatabase22to23()
            :base(
                new Version(22, 0, 0, 0),
                new Version(23, 0, 0, 0), 
                new string[]
                { Path.Combine(OracleDatabaseInstaller.ChangeScriptDirectory,
                "MUC Draretro Server Oracle 9i Database Upgrade 2.2 to 2.3.sql") }
            )
        {
        }
    }
}
