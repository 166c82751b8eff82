/*
 * MySQL step that builds the PubSub database from one creation script, with VersionZero and
 * PubSubDatabaseVersion as its version pair.
 */
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database {
     internal class MySqlPubSubDatabaseCreate : DatabaseUpdateStep {

        static readonly string CREATION_SCRIPT = Path.Combine( MySqlDatabaseInstaller.CreateScriptDirectory,  "PubSub Draretro Server MySQL 50 Database Creation.sql");

        public MySqlPubSubDatabaseCreate() : base(CurrentVersion.VersionZero, CurrentVersion.PubSubDatabaseVersion, new string[] { CREATION_SCRIPT })
        {
        }
	}
}
