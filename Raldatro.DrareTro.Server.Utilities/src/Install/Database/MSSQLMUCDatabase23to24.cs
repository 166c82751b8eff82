using System;
using System.Data.Common;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
    /// <summary>
    /// SQL Server multi-user chat database step from 23 to 24, using one script from the SQL Server
    /// change-script directory.
    /// </summary>
    class MSSQLMUCDatabase23to24 : DatabaseUpdateStep
    {
        public MSSQLMUCDatabase23to24()
            : base(
                new Version(23, 0, 0, 0),
                new Version(24, 0, 0, 0), 
                new string[]
                { Path.Combine(MSSQLDatabaseInstaller.ChangeScriptDirectory, 
                "MUC DrareTro Server MSSQL 2000 Database Upgrade 2.3 to 2.4.sql") }
            )
        {
        }
    }
}
