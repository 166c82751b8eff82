/*
 * Builds the database part of the WinForms install wizard by adding step controls to the
 * DatabaseInstallPipeline base built from the same options. The steps are added only when the
 * options select an external database rather than the embedded one.
 */
using System.Windows.Forms;

using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms
{
	public class WinformsDatabaseInstallPipeline : DatabaseInstallPipeline
	{
		public WinformsDatabaseInstallPipeline(InstallOptions options)
			: base(options)
		{
			// When EmbeddedDB is set, this constructor adds nothing beyond the base pipeline.
			if (!options.EmbeddedDB)
			{
				base.Add(new Steps.Controls.DatabaseServerType());
				base.Add(new Steps.Controls.MySQLAuthInfoAdmin());
				base.Add(new Steps.Controls.MySQLAuthInfoStandard());

				// Steps are appended in call order: the server-type choice and the MySQL pair,
				// then the Oracle group, then the PostgreSQL group.
				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.OracleDatabaseInstallMethod());
				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.OracleDatabaseSetup());
				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.OracleDatabaseAutomatedInstall());
				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.OracleDatabaseManualInstall());
				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.OracleDatabaseConnection());

				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.PostgreDatabaseInstallMethod());
				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.PostgreDatabaseAutomatedInstall());
				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.PostgreDatabaseManualInstall());
				base.Add(new Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.PostgreDatabaseConnection());
			}

			return;
		}
	}
}
