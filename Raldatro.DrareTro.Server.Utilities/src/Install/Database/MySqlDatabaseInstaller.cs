/*
 * MySQL specialization of the database installer. The constructor registers create and
 * stored-procedure steps for the main, MUC, PubSub and archive databases. The overrides supply
 * MySQL commands to list and create databases, read each schema's highest version and grant the
 * service user access. Scripts and one-off commands run through mysql.exe from the install's MYSQL
 * script directory: a file goes in on standard input, and a command goes in through -e. Helpers
 * escape SQL strings, quote identifiers and quote command-line arguments.
 */
using System;
using System.Data;
using System.Text;
using System.Diagnostics;
using System.IO;

using MySql.Data.MySqlClient;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	using Raldatro.Trace;

	/// <summary>
	/// </summary>
	[Traceable(TraceLevel.None)]
	public class MySqlDatabaseInstaller : DatabaseInstallerBase
	{
		/// <summary>
		/// </summary>
		public static readonly string BaseScriptDirectory = Path.Combine("Database", "MYSQL");
		/// <summary>
		/// </summary>
		public static readonly string CreateScriptDirectory = Path.Combine(BaseScriptDirectory, "Create Scripts");
		/// <summary>
		/// </summary>
		public static readonly string MiscScriptDirectory = Path.Combine(BaseScriptDirectory, "Misc Scripts");
		/// <summary>
		/// </summary>
		public static readonly string ChangeScriptDirectory = Path.Combine(BaseScriptDirectory, "Change Scripts");
		/// <summary>
		/// </summary>
		/// <param name="options"></param>
		public MySqlDatabaseInstaller(InstallOptions options)
			: base(DBProviderEnum.MySQL, options)
		{
			// Each database gets its create step followed by its stored-procedure step.
			UpdateSteps.Add(new MySqlDatabaseCreate());
			UpdateSteps.Add(new MySqlDatabaseSprocs());
			MUCUpdateSteps.Add(new MySqlMUCDatabaseCreate());
			MUCUpdateSteps.Add(new MySqlMUCDatabaseSprocs());
			PubSubUpdateSteps.Add(new MySqlPubSubDatabaseCreate());
			PubSubUpdateSteps.Add(new MySqlPubSubDatabaseSprocs());
			ArchiveUpdateSteps.Add(new MySqlArchiveDatabaseCreate());
			ArchiveUpdateSteps.Add(new MySqlArchiveDatabaseSprocs());
		}

		/// <summary>
		/// </summary>
		protected override void CreateMainDatabase()
		{
			// The database is created by the base first, then routine privileges are granted to
			// the admin user.
			base.CreateMainDatabase();

			// Values pass through EscapeSqlString, so ab'c becomes ab''c. The database name is
			// lower-cased here, and the grant applies to the admin user at host '%'.
			try
			{
				//MySql users aren't automatically allowed to create stored procedures so we need to explicitly grant permission.
				string sprocPermissionsString = string.Format("USE mysql; UPDATE user SET Create_routine_priv='Y', Alter_routine_priv='Y' " +
															  "WHERE USER='{0}' AND Host='%'; INSERT INTO db VALUES ('%', " +
															  "'{1}', '{0}', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y', " +
															  "'Y', 'Y', 'Y', 'Y', 'Y'); flush privileges;",
															  EscapeSqlString(DatabaseOptions.AdminAuthInfo.UserName),
															  EscapeSqlString(DatabaseOptions.DatabaseName.ToLower()));

				WTrace.TraceVerbose(typeof(MySqlDatabaseInstaller), "Granting permissions to create stored procedures for database with command: {0}", sprocPermissionsString);

				// Passes a command and no file, so mysql gets -e and standard input is not
				// redirected.
				ExecuteSQLScript(DatabaseOptions.DatabaseName, DatabaseOptions.AdminAuthInfo.UserName, DatabaseOptions.AdminAuthInfo.Password, sprocPermissionsString, null, DatabaseOptions.MachineName);

				WTrace.TraceVerbose("Permissions Granted.", typeof(MySqlDatabaseInstaller));
			}
			catch( Exception e )
			{
				//Chances are there are no changes to be made but we will log the failure in case it isn't.
				WTrace.TraceError(typeof(MySqlDatabaseInstaller), "Granting permissions to create stored procedure failed. Will continue database creation.  Exception information below:\n\r\n\rMessage:\n\r{0}\n\r\n\rStack Trace:\n\r{1}", e.Message, e.StackTrace);
			}

		}

		/// <summary>
		/// </summary>
		/// <returns></returns>
		protected override IDbCommand GetDatabaseListCommand()
		{
			return new MySqlCommand("show databases;");
		}

		/// <summary>
		/// </summary>
		/// <param name="cxn"></param>
		/// <returns></returns>
		protected override IDbCommand GetCreateDatabaseCommand(IDbConnection cxn)
		{
			// The name is used as given here, as in the service user's grant, the scripts and the
			// connection strings, so all refer to the same database on case-sensitive servers.
			return new MySqlCommand(
				string.Format("create database if not exists {0} DEFAULT CHARACTER SET utf8 COLLATE utf8_unicode_ci;", QuoteIdentifier(DatabaseOptions.DatabaseName)),
				cxn as MySqlConnection);
		}

		/// <summary>
		/// </summary>
		/// <param name="cxn"></param>
		/// <returns></returns>
		protected override IDbDataAdapter GetCurrentVersionDataAdapter(IDbConnection cxn)
		{
			// MAX over an empty table still returns one row, with a NULL value. The MUC, PubSub
			// and archive queries below use the same form on their own version tables.
			MySqlCommand stmt = new MySqlCommand("SELECT SQL_CALC_FOUND_ROWS MAX(`DatabaseVersion`) AS `MaxDatabaseVersion` FROM `TBL_DRARETRO_VERSIONS`;", cxn as MySqlConnection);
			return new MySqlDataAdapter(stmt);
		}

		/// <summary>
		/// </summary>
		/// <param name="cxn"></param>
		/// <returns></returns>
		protected override IDbDataAdapter GetCurrentMUCVersionDataAdapter(IDbConnection cxn)
		{
			MySqlCommand stmt = new MySqlCommand("SELECT SQL_CALC_FOUND_ROWS MAX(`DatabaseVersion`) AS `MaxDatabaseVersion` FROM `TBL_MUC_VERSIONS`;", cxn as MySqlConnection);
			return new MySqlDataAdapter(stmt);
		}

		/// <summary>
		/// </summary>
		/// <param name="cxn"></param>
		/// <returns></returns>
		protected override IDbDataAdapter GetCurrentPubSubVersionDataAdapter(IDbConnection cxn)
		{
			MySqlCommand stmt = new MySqlCommand("SELECT SQL_CALC_FOUND_ROWS MAX(`DatabaseVersion`) AS `MaxDatabaseVersion` FROM `TBL_PSB_VERSIONS`;", cxn as MySqlConnection);
			return new MySqlDataAdapter(stmt);
		}

		/// <summary>
		/// </summary>
		/// <param name="cxn"></param>
		/// <returns></returns>
		protected override IDbDataAdapter GetCurrentArchiveVersionDataAdapter(IDbConnection cxn)
		{
			MySqlCommand stmt = new MySqlCommand("SELECT SQL_CALC_FOUND_ROWS MAX(`DatabaseVersion`) AS `MaxDatabaseVersion` FROM `TBL_ARC_VERSIONS`;", cxn as MySqlConnection);
			return new MySqlDataAdapter(stmt);
		}

		/// <summary>
		/// </summary>
		/// <param name="connectionString"></param>
		/// <returns></returns>
		protected override IDbConnection GetConnection(string connectionString)
		{
			return new MySqlConnection(connectionString);
		}

		/// <summary>
		/// </summary>
		/// <returns></returns>
		protected override IDbCommand GetCreateServiceUserCommand()
		{
			// The database name is backtick-quoted and the user and password are escaped. The
			// second grant gives the service user read access to mysql.proc.
			string cmd = string.Format("GRANT ALL PRIVILEGES ON {0}.* TO '{1}'@'%' IDENTIFIED BY '{2}'; " +
													"GRANT SELECT ON mysql.proc TO '{1}'@'%' IDENTIFIED BY '{2}';",
													QuoteIdentifier(DatabaseOptions.DatabaseName), EscapeSqlString(DatabaseOptions.ServiceAuthInfo.UserName),
													EscapeSqlString(DatabaseOptions.ServiceAuthInfo.Password));

			return new MySqlCommand(cmd);
		}

		/// <summary>
		/// </summary>
		/// <param name="filename"></param>
		protected override void ExecuteSQLScript(string filename)
		{
			// Runs a script file with the admin credentials from the install options.
			ExecuteSQLScript(InstallOptions.Database.DatabaseName,
							InstallOptions.Database.AdminAuthInfo.UserName,
							InstallOptions.Database.AdminAuthInfo.Password,
							null,
							filename,
							DatabaseOptions.MachineName);
		}

		/// <summary>
		/// Builds the mysql.exe arguments in the order -p, -h, -D, -u, -e, adding each only when
		/// its value is non-empty. A command wins over a file name. The call blocks until mysql
		/// exits and throws on a non-zero exit code.
		/// </summary>
		private void ExecuteSQLScript(string databaseName, string user, string password, string command, string filename, string server)
		{
			using (Process process = new Process())
			{
				// mysql.exe is expected in the MYSQL script directory under the install directory,
				// which is also the working directory.
				process.StartInfo.WorkingDirectory = System.IO.Path.GetFullPath(Path.Combine(InstallOptions.InstallDirectory, BaseScriptDirectory));
				process.StartInfo.FileName = Path.Combine(process.StartInfo.WorkingDirectory, "mysql.exe");
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				// Redirecting the output streams requires UseShellExecute to be false.
				process.StartInfo.UseShellExecute = false;

				StringBuilder args = new StringBuilder();
				string passwordArgument = null;
				if (password != null && password != String.Empty)
				{
					// The password is attached directly to -p with no space, as the mysql client
					// requires. The exact text is kept so it can be masked in the log.
					passwordArgument = String.Format("-p{0} ", QuoteArgument(password));
					args.Append(passwordArgument);
				}

				if (server != null && server != String.Empty)
				{
					args.AppendFormat("-h{0} ", QuoteArgument(server));
				}

				if (databaseName != null && databaseName != String.Empty)
				{
					args.AppendFormat("-D{0} ", QuoteArgument(databaseName));
				}

				if (user != null && user != String.Empty)
				{
					args.AppendFormat("-u{0} ", QuoteArgument(user));
				}

				if (command != null && command != String.Empty)
				{
					args.AppendFormat("-e{0} ", QuoteArgument(command));
				}
				else if (filename != null && filename != String.Empty)
				{
					// A script file is fed through standard input after the process starts.
					process.StartInfo.RedirectStandardInput = true;
				}

				process.StartInfo.Arguments = args.ToString();
				// Example: args "-p\"pw\" -hhost " are logged as "-p***** -hhost ".
				string loggedArguments = passwordArgument == null
					? process.StartInfo.Arguments
					: process.StartInfo.Arguments.Replace(passwordArgument, "-p***** ");

				WTrace.TraceInfo("Run Script", GetType(), "Executing: '{0}' with args '{1}' in working dir '{2}'", process.StartInfo.FileName, loggedArguments, process.StartInfo.WorkingDirectory);

				// Both streams are read asynchronously and logged line by line, so neither pipe
				// fills up and blocks mysql.
				process.ErrorDataReceived += this.p_ErrorDataReceived;
				process.OutputDataReceived += this.p_OutputDataReceived;

				try
				{
					process.Start();

					process.BeginErrorReadLine();
					process.BeginOutputReadLine();

					if (filename != null)
					{
						try
						{
							using (FileStream reader = File.OpenRead(filename))
							{
								using (StreamReader fileReader = new StreamReader(reader))
								{
									// The whole script is written at once. The finally then sends
									// "exit" even if reading the file fails, so mysql ends and
									// WaitForExit returns.
									process.StandardInput.WriteLine(fileReader.ReadToEnd());
								}

							}
						}
						finally
						{
							process.StandardInput.WriteLine("exit");
						}
					}

					process.WaitForExit();
				}
				finally
				{
					// The handlers are detached whether or not the run succeeded.
					process.ErrorDataReceived -= this.p_ErrorDataReceived;
					process.OutputDataReceived -= this.p_OutputDataReceived;
				}

				if (process.ExitCode != 0)
				{
					// The exception carries the masked argument string, not the password.
					throw new MySqlException("SQL Command failed.", loggedArguments, "", "");
				}
			}
		}

		/// <summary>
		/// Null becomes empty. Backslashes and single quotes are doubled, e.g. a\b'c becomes
		/// a\\b''c.
		/// </summary>
		private static string EscapeSqlString(string value)
		{
			if (value == null)
			{
				return String.Empty;
			}
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}

		/// <summary>
		/// Wraps the value in backticks and doubles any backtick inside, e.g. my`db becomes
		/// `my``db`; null gives an empty quoted name.
		/// </summary>
		private static string QuoteIdentifier(string value)
		{
			return "`" + (value ?? String.Empty).Replace("`", "``") + "`";
		}

		/// <summary>
		/// Quotes a value for the Windows command line. Backslashes are counted and written
		/// literally, except before a quote or the closing quote, where they are doubled; an
		/// embedded quote also gets one extra backslash. Example: a\"b gives "a\\\"b" and c:\dir\
		/// gives "c:\dir\\". Callers pass only non-empty values.
		/// </summary>
		private static string QuoteArgument(string value)
		{
			StringBuilder quoted = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
				{
					quoted.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					quoted.Append('\\', backslashes);
				}
				quoted.Append(c);
				backslashes = 0;
			}
			quoted.Append('\\', backslashes * 2).Append('"');
			return quoted.ToString();
		}

		private void p_ErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			// Empty lines and the null that marks end of stream are not logged.
			if (!String.IsNullOrEmpty(e.Data))
			{
				WTrace.TraceInfo("Run Script", GetType(), "StdErr: {0}", e.Data);
			}
		}

		private void p_OutputDataReceived(object sender, DataReceivedEventArgs e)
		{
			if (!String.IsNullOrEmpty(e.Data))
			{
				WTrace.TraceInfo("Run Script", GetType(), "StdOut: {0}", e.Data);
			}
		}
	}
}
