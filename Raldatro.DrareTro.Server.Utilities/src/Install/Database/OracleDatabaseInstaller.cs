using System;
using System.Data;
using System.Data.OracleClient;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using System.IO;
using System.Diagnostics;
using System.Text;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	public class OracleDatabaseInstaller:DatabaseInstallerBase
	{
		public static readonly string BaseScriptDirectory = Path.Combine("Database","Oracle");
		public static readonly string CreateScriptDirectory = Path.Combine(BaseScriptDirectory, "Create Scripts");
		public static readonly string ChangeScriptDirectory = Path.Combine(BaseScriptDirectory, "Change Scripts");

		/// <summary>
		/// The step lists depend on the install type: only NoTablespace adds a main create step.
		/// Existing adds no create steps for MUC or PubSub, because those databases must already
		/// exist. Order matters, because each step starts at the version the previous one ends at.
		/// </summary>
		public OracleDatabaseInstaller(InstallOptions options):base(DBProviderEnum.Oracle9i10g, options)
		{
			if(DatabaseOptions.OracleInstallType == DBOracleInstallTypeEnum.NoTablespace)
			{
				UpdateSteps.Add(new OracleDatabaseCreateNoTablespace());
				UpdateSteps.Add(new OracleDatabase21to22());
				UpdateSteps.Add(new OracleDatabase22to23());
				UpdateSteps.Add(new OracleDatabase23to24());

				MUCUpdateSteps.Add(new OracleMUCDatabaseCreate());
				MUCUpdateSteps.Add(new OracleMUCDatabase22to23());
				MUCUpdateSteps.Add(new OracleMUCDatabase23to24());

				PubSubUpdateSteps.Add(new OraclePubSubDatabaseCreate());
				PubSubUpdateSteps.Add(new OraclePubSubDatabase22to23());
				PubSubUpdateSteps.Add(new OraclePubSubDatabase23to24());

				ArchiveUpdateSteps.Add(new OracleArchiveDatabaseCreate());
			}
			else if(DatabaseOptions.OracleInstallType == DBOracleInstallTypeEnum.Automated)
			{
				UpdateSteps.Add(new OracleDatabase21to22());
				UpdateSteps.Add(new OracleDatabase22to23());
				UpdateSteps.Add(new OracleDatabase23to24());

				MUCUpdateSteps.Add(new OracleMUCDatabaseCreate());
				MUCUpdateSteps.Add(new OracleMUCDatabase22to23());
				MUCUpdateSteps.Add(new OracleMUCDatabase23to24());

				PubSubUpdateSteps.Add(new OraclePubSubDatabaseCreate());
				PubSubUpdateSteps.Add(new OraclePubSubDatabase22to23());
				PubSubUpdateSteps.Add(new OraclePubSubDatabase23to24());

				ArchiveUpdateSteps.Add(new OracleArchiveDatabaseCreate());
			}
			else if(DatabaseOptions.OracleInstallType == DBOracleInstallTypeEnum.Existing)
			{
				UpdateSteps.Add(new OracleDatabase21to22());
				UpdateSteps.Add(new OracleDatabase22to23());
				UpdateSteps.Add(new OracleDatabase23to24());

				MUCUpdateSteps.Add(new OracleMUCDatabase22to23());
				MUCUpdateSteps.Add(new OracleMUCDatabase23to24());

				PubSubUpdateSteps.Add(new OraclePubSubDatabase22to23());
				PubSubUpdateSteps.Add(new OraclePubSubDatabase23to24());

				ArchiveUpdateSteps.Add(new OracleArchiveDatabaseCreate());
			}
		}

		/// <summary>
		/// Oracle cannot create the entire database as part of this
		/// install, however if the user oracle install option was
		/// chosen, then it will allow the Oracle tablespace upgrade
		/// step.
		/// </summary>
		protected override void CreateMainDatabase()
		{
			// Only a new tablespace is created here. The other install types create nothing at
			// this stage.
			if(DatabaseOptions.OracleInstallType == DBOracleInstallTypeEnum.Automated)
			{
				OracleDatabaseCreate createStep = new OracleDatabaseCreate();

				for(int i = 0; i < createStep.ScriptsToRun.Count; i++)
				{
					// Script paths in the step are relative to the install directory.
					string scriptToRun = System.IO.Path.Combine(InstallOptions.InstallDirectory,createStep.ScriptsToRun[i]);

					// The tablespace file path and the service password are passed to the script
					// as positional arguments, in that order.
					this.ExecuteSQLScript(scriptToRun, 
						new string[]{DatabaseOptions.OracleTablespaceFilePath, DatabaseOptions.ServiceAuthInfo.Password});

				}
			}
		}

		/// <summary>
		/// Oracle has no database list or service user command. These overrides return null, and
		/// the base class has to cope with that.
		/// </summary>
		protected override IDbCommand GetDatabaseListCommand()
		{
			return null;
		}

		protected override IDbCommand GetCreateServiceUserCommand()
		{
			return null;
		}

		//Returns a stored procedure command object for reading the
		//current database version.
		protected override IDbDataAdapter GetCurrentVersionDataAdapter(IDbConnection cxn)
		{
			// Each version reader calls a package procedure. It returns its result through a
			// cursor output parameter, which the adapter reads as a data set.
			OracleCommand cmd = new OracleCommand("PKG_DRARETRO_VERSION_PROCS.PRC_ReadLatestDraretroDBVersion");
			cmd.Parameters.AddRange(new OracleParameter[2]
			{GetReturnValueParameter(),
			GetOutputParameterForDataset()});
			cmd.Connection = cxn as OracleConnection;
			return new OracleDataAdapter(cmd);
		}

		//Returns a stored procedure command object for reading the
		//current database version.
		protected override IDbDataAdapter GetCurrentMUCVersionDataAdapter(IDbConnection cxn)
		{
			OracleCommand cmd = new OracleCommand("PKG_MUC_DRARETRO_VERSION_PROCS.PRC_MUC_ReadLatestDBVersion");
			cmd.Parameters.AddRange(new OracleParameter[2]
			{GetReturnValueParameter(),
			GetOutputParameterForDataset()});
			cmd.Connection = cxn as OracleConnection;
			return new OracleDataAdapter(cmd);
		}

		//Returns a stored procedure command object for reading the
		//current database version.
		protected override IDbDataAdapter GetCurrentPubSubVersionDataAdapter(IDbConnection cxn)
		{
			OracleCommand cmd = new OracleCommand("PKG_PSB_DRARETRO_VERSION_PROCS.PRC_PSB_ReadLatestDBVersion");
			cmd.Parameters.AddRange(new OracleParameter[2]
			{GetReturnValueParameter(),
				GetOutputParameterForDataset()});
			cmd.Connection = cxn as OracleConnection;
			return new OracleDataAdapter(cmd);
		}

		//Returns a stored procedure command object for reading the
		//current database version.
		protected override IDbDataAdapter GetCurrentArchiveVersionDataAdapter(IDbConnection cxn)
		{
			OracleCommand cmd = new OracleCommand("PKG_ARC_DRARETRO_VERSION_PROCS.PRC_ARC_ReadLatestDBVersion");
			cmd.Parameters.AddRange(new OracleParameter[2]
			{GetReturnValueParameter(),
				GetOutputParameterForDataset()});
			cmd.Connection = cxn as OracleConnection;
			return new OracleDataAdapter(cmd);
		}

		protected override IDbConnection GetConnection(string connectionString)
		{
			return new OracleConnection(connectionString);
		}

		#region Oracle Stored Procedure Command Functions
		//This function will create an output parameter to retreive a
		//reference cursor (IF_CURSOR) that points to a dataset to be
		//returned in the DataSet object pass to the DataAdapter.
		private OracleParameter GetOutputParameterForDataset()
		{
			OracleParameter param = new OracleParameter();
			param.ParameterName = "pDatasetCursor";
			param.Direction = ParameterDirection.Output;
			param.OracleType = OracleType.Cursor;
			return param;
		}

		//This function will create a return value parameter so that
		//Oracle stored procedures that don't use an output parameter
		//have somewhere to return their value.
		private OracleParameter GetReturnValueParameter()
		{
			OracleParameter param = new OracleParameter();
			param.ParameterName = "pReturnVal";
			param.Direction = ParameterDirection.Output;
			param.DbType = DbType.Int32;
			return param;
		}
		#endregion

		protected void ExecuteSQLScript(string filename, string[] extraParameters)
		{
			Process process = new Process();
			// sqlplus runs in the script's own folder, so the script is given by file name alone,
			// and any files it references are found relative to that folder.
			process.StartInfo.WorkingDirectory = Path.Combine(InstallOptions.InstallDirectory, Path.GetDirectoryName(filename));
			process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			process.StartInfo.RedirectStandardOutput = false;
			process.StartInfo.ErrorDialog = true;
			process.StartInfo.FileName = "sqlplus.exe";
			string fileNameOfFile = Path.GetFileName(filename);
			StringBuilder arguments = new StringBuilder();
			// Connects as SYSDBA with the admin credentials on the command line. The script name
			// is quoted, and each extra parameter is added after a
			// space.
			arguments.AppendFormat("\"{0}/{1}@{2} AS SYSDBA\" @\"{3}\"", DatabaseOptions.AdminAuthInfo.UserName, DatabaseOptions.AdminAuthInfo.Password, DatabaseOptions.DatabaseName, fileNameOfFile);
			if(extraParameters != null)
			{
				for(int i = 0; i < extraParameters.Length; i++)
				{
					arguments.AppendFormat(" {0}", extraParameters[i]);
				}
			}
			process.StartInfo.Arguments = arguments.ToString();
			// Shell execute shows a window and cannot redirect output, so any failure inside the
			// script is not detected here. Only the wait for exit is enforced.
			process.StartInfo.UseShellExecute = true;
			process.Start();
			process.WaitForExit();
		}

		protected override void ExecuteSQLScript(string filename)
		{
			ExecuteSQLScript(filename, null);
		}

		protected override IDbCommand GetCreateDatabaseCommand(IDbConnection cxn)
		{
			return null;
		}

	}
}
