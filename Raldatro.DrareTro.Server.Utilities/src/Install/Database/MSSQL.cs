/*
 * Declares the update steps that create the main and PubSub MSSQL databases: each passes its base
 * class a starting version of VersionZero, a target version from CurrentVersion, and a one-element
 * script list that holds a creation script path.
 */
using Raldatro.DrareTro.Server.ServerCore;
using System.IO;
using System.Data.SqlClient;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
    internal class MSSQLPubSubDatabaseCreate : DatabaseUpdateStep
    {
        /// <summary>
        /// Relative path, built on the relative CreateScriptDirectory.
        /// </summary>
        private static readonly string CREATION_SCRIPT = Path.Combine(MSSQLDatabaseInstaller.CreateScriptDirectory,
            "PubSub Draretro Server MSSQL 2000 Database Creation.sql");

        public MSSQLPubSubDatabaseCreate() :
            base(CurrentVersion.VersionZero, CurrentVersion.PubSubDatabaseVersion, 
            new string[] { CREATION_SCRIPT})
        { }

    }

    internal class MSSQLDatabaseCreate : DatabaseUpdateStep
    {
        private static readonly string CREATION_SCRIPT = Path.Combine(MSSQLDatabaseInstaller.CreateScriptDirectory,
            "Draretro Server MSSQL 2000 Database Creation.sql");

        public MSSQLDatabaseCreate() : 
            base(CurrentVersion.VersionZero, CurrentVersion.DatabaseVersion, 
            new string[] { CREATION_SCRIPT})
        { }
    }
}
