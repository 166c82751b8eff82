/*
 * Runs the post-install sequence for the server. ConfigurationUpdate updates the configuration
 * file first, and its results become the InstallOptions. Then the database and post-database
 * pipelines from the injected factory run. After that, Configuration.xml is either rewritten from
 * the wizard's choices, with the admin user and all-users group seeded in the database, or only
 * given the new database settings. Commit then writes the service dependencies to the registry,
 * restarts the service and runs the post-service-start pipeline. An abort before Commit puts the
 * configuration file back; long steps run on background threads while the calling thread polls a
 * volatile flag and pumps UI events. Run must be called first, since the other members read the
 * fields it sets.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Xml;
using System.Data;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Agent;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Commands
{
	[Traceable(TraceLevel.L7)]
	public class PostInstallCommand
	{
		/// <summary>
		/// Registry path, under HKEY_LOCAL_MACHINE, of the service key that
		/// SetupServiceDependencies writes to.
		/// </summary>
		public const string SERVICE_KEY = @"SYSTEM\CurrentControlSet\Services\DrareTro Server";
		/// <summary>
		/// Name of the multi-string value Windows reads to learn which services must be running
		/// before this service starts.
		/// </summary>
		public const string DEPENDENCY_VALUE = "DependOnService";

		/// <summary>
		/// Built in Run from the ConfigurationUpdate results; every later step reads it.
		/// </summary>
		private InstallOptions _options = null;
		private string _installPath = null;
		/// <summary>
		/// True only when Run receives "embedded" in any letter case; null, "external" or any other
		/// value leaves it false.
		/// </summary>
		private bool _embeddedDb = false;
		private IInstallPipelineFactory _pipelineFactory;

		public void Run(string installPath, string dbType, bool forceReconfigure, IInstallPipelineFactory pipelineFactory)
		{
			_installPath = installPath;
			_pipelineFactory = pipelineFactory;


			// Null is treated as external, so _embeddedDb keeps its false value.
			if (null == dbType)
			{
				dbType = "external";
			}
			else if (dbType.ToLower() == "embedded")
			{
				_embeddedDb = true;
			}
			else if (dbType.ToLower() == "external")
			{
				_embeddedDb = false;
			}

			// Update must run before UpdateType, Configuration and the two original-version
			// properties are read into InstallOptions. Its file paths are used later by
			// RollbackConfig and PersistConfigPath.
			ConfigurationUpdate config = new ConfigurationUpdate(installPath, forceReconfigure);
			config.Update();
			_options = new InstallOptions(
				config.UpdateType, config.Configuration, _installPath, _embeddedDb, config.OriginalConfigVersion, config.OriginalDatabaseRequiredVersion);


			// A forced run always takes the wizard branch below, whatever the update type.
			if (forceReconfigure)
			{
				_options.Reconfigure = true;
			}


			try
			{
				// The database pipeline runs first. On failure, which SetupDatabase has already
				// reported, the configuration file is rolled back and Commit is skipped.
				if (!SetupDatabase())
				{
					WTrace.TraceError("Database setup has been aborted.", GetType());
					

					RollbackConfig(config);


					return;
				}
                

				// Only upgrades without force ask the user. Fresh installs and forced runs keep
				// the Reconfigure value already on _options. Answering No sends the flow to the
				// branch that only writes database settings.
				if ((UpdateTypeEnum.FreshInstall != _options.UpdateType) && !forceReconfigure)
				{
					UserMessageResult result = Program.Toolkit.ShowMessage("Would you like to modify your existing configuration?\n\nChoose \"No\" to skip the configuration wizard.", 
						"Modify Configuration", UserMessageOptions.YesNo, UserMessageSymbol.Question);

					_options.Reconfigure = (UserMessageResult.Yes == result);
				}
				
				// Runs after the Reconfigure choice is settled, since the pipeline receives
				// _options.
				if (!SetupPostDatabase())
				{
					WTrace.TraceError("Configuration has been aborted.", GetType());

					RollbackConfig(config);


					return;
				}


				// do all of the stuff that isn't set in the SystemSetUpPipeline, but the config wizard may have changed
				if (_options.Reconfigure)
				{
					// move current directory to the installation directory - allow any and all relative paths to be resolved
					string currentDir = Environment.CurrentDirectory;
					// The directory comes from _options.InstallDirectory. The finally below
					// restores the previous directory even on the early returns.
					Environment.CurrentDirectory = _options.InstallDirectory;
					try
					{
						try
						{
							// The file is written before the database is initialized, because
							// InitializeDatabaseAsync reloads Configuration.xml to read the domain
							// settings saved here.
							UpdateConfigurationFile();
						}
						catch (Exception exc)
						{
							// Each failure here rolls back, reports and returns, so neither
							// PersistConfigPath nor Commit runs.
							RollbackConfig(config);
							ErrorHandler.HandleException(exc, "An error occured while updating the Configuration file.  The configuration has been aborted." +
								"  Please view the draretroutilites.log file located in the installation directory of DrareTro Server for more details.");
							return;
						}

						try
						{
							InitializeDatabase();
						}
						catch (Exception exc)
						{
							RollbackConfig(config);
							ErrorHandler.HandleException(exc, "An error occured while updating the initializing the database. " +
								"   The configuration has been aborted.  Please view the draretroutilites.log file located in the installation directory of" +
								" DrareTro Server for more details.");   
							return;
						}

					}
					finally
					{
						Environment.CurrentDirectory = currentDir;
					}
				}
				else
				{
					// Without reconfiguring, only the database attributes change. The dialog is
					// hidden even if the write throws, and that exception reaches the outer catch.
					InstallPipeline.ShowPleaseWait("Applying your database configuration...");
					try
					{
						UpdateDatabaseOptionsInConfigurationFile();
					}
					finally
					{
						InstallPipeline.HidePleaseWait();
					}
				}


				//  We are DONE! Persist the new config Path.
				config.PersistConfigPath();
			}
			catch (Exception e)
			{
				 // Any exception not handled above lands here: it is traced with the exception,
				 // the configuration is rolled back, the user is told, and Commit is skipped.
				 WTrace.TraceError("Fatal Error", GetType(), "Error running command. Aborting configuration. {0}", e);
				

				RollbackConfig(config);


                ErrorHandler.HandleException(e, "An error occured during the configuration." + 
                    "  The configuration has been aborted.  Please view the draretroutilites.log file located in the installation directory of"+
                    " DrareTro Server for more details.");       
				
				return;
			}
		
			// Reached only when every step above succeeded.
			Commit();
		}

		/// <summary>
		/// Puts the configuration file back after an abort. A fresh install deletes the file the
		/// update created. An upgrade with a backup deletes the current file and moves the backup
		/// to the original path. An upgrade without a backup changes nothing. File errors are
		/// swallowed, so this method never throws to its caller.
		/// </summary>
		private void RollbackConfig(ConfigurationUpdate config)
		{
			try
			{
				if (UpdateTypeEnum.FreshInstall == _options.UpdateType)
				{
					// fresh install, aborted, delete the config file
					System.IO.File.Delete(config.CurrentConfigPath);
				}
				else if (config.ConfigWasBackedUp)
				{
					// upgrade, aborted and restore old config file
					System.IO.File.Delete(config.CurrentConfigPath);
					System.IO.File.Move(config.BackedUpConfigPath, config.OriginalConfigPath);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes the services this one depends on into its registry key. An empty list returns
		/// before the registry is opened, which leaves any existing dependencies untouched. A
		/// missing service key throws, and Commit reports that without stopping the restart.
		/// </summary>
		public void SetupServiceDependencies()
		{
			string[] serviceList = ServiceDependencies;
			if (serviceList == null || serviceList.Length < 1)
			{
				return;
			}

			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SERVICE_KEY, true);
			if (key == null)
			{
				throw new ApplicationException("The DrareTro Server Service was not found.  Is it installed?");
			}
			try
			{
				// A string array is stored as a multi-string value, replacing whatever dependency
				// list was there.
				key.SetValue(DEPENDENCY_VALUE, serviceList);
			}
			finally
			{
				// The key is closed even when SetValue throws.
				key.Close();
			}
		}

		/// <summary>
		/// Finishes a successful run with the install path as current directory. Errors from the
		/// restart or the post-start pipeline are reported through ErrorHandler and not rethrown.
		/// The configuration file is not rolled back at this stage.
		/// </summary>
		public void Commit()
		{
			// move current directory to the installation directory - allow any and all relative paths to be resolved
			string currentDir = Environment.CurrentDirectory;
			Environment.CurrentDirectory = _installPath;
			try
			{
				//set the dependencies
				try
				{
					SetupServiceDependencies();
				}
				catch (Exception expSete)
				{
					ErrorHandler.HandleException(expSete, "Error setting service dependencies.  ");
				}


				InstallPipeline.ShowPleaseWait("Starting the DrareTro Server Service...");
				try
				{
					// Both values are reset before the worker starts, so a value left by an
					// earlier call can't end the wait at once.
					_startDone = false;
					_startException = null;

					// A background thread doesn't keep the process alive if the main thread exits
					// while the restart hangs.
					Thread workerThread = new Thread(new ThreadStart(StartServiceAsync));
					workerThread.IsBackground = true;
					workerThread.Name = "Restart DrareTro Service";
					workerThread.Start();

					// Polls every millisecond and pumps UI events, so the please-wait dialog stays
					// responsive during the restart.
					while (!_startDone)
					{
						System.Threading.Thread.Sleep(1);
						Program.Toolkit.DoEvents();
					}
					if (_startException != null)
					{
						// Rethrows the worker's failure on this thread so the catch below reports
						// it.
						throw _startException;
					}
				}
				finally
				{
					InstallPipeline.HidePleaseWait();
				}


				// A false result is turned into an exception so it reaches the same error report.
				if (!SetupPostServiceStart())
				{
					throw new Exception("Error finalizing installation of DrareTro Server");
				}
            
			}
			catch (Exception e)
			{
				ErrorHandler.HandleException(e);
			}
			finally
			{
                Environment.CurrentDirectory = currentDir;
			}
		}

		/// <summary>
		/// Worker for Commit. A failure is stored in _startException and a thread abort is
		/// swallowed. The finally always sets _startDone, so the polling loop ends however the
		/// restart finishes.
		/// </summary>
		private void StartServiceAsync()
		{
			try
			{
				ServiceControl.Restart();
			}
			catch (ThreadAbortException)
			{}
			catch (Exception e)
			{
				_startException = e;
			}
			finally
			{
				_startDone = true;	
			}
		}

		/// <summary>
		/// Picks the Windows services the server must wait for. For Oracle, a machine name starting
		/// with "oracleservice" in any case is itself the service name, e.g. "OracleServiceORCL"
		/// gives { "OracleServiceORCL" }. For SQL Server on this computer (its own name or
		/// "(local)"), instance SQLEXPRESS gives "MSSQL$SQLEXPRESS", and no instance gives
		/// "MSSQLSERVER". Remote SQL Server, other Oracle names and every other provider give an
		/// empty array.
		/// </summary>
		private string[] ServiceDependencies
		{
			get
			{
				if (DBProviderEnum.Oracle9i10g == _options.Database.Provider)
				{
					if (_options.Database.MachineName.ToLower().StartsWith("oracleservice"))
					{
						return new string[] { _options.Database.MachineName };
					}
					else
					{
						return new string[] { };
					}
				}
				else if (DBProviderEnum.MSSQL2000 == _options.Database.Provider)
				{
					if (_options.Database.MachineName.ToLower().Equals(Environment.MachineName.ToLower()) || _options.Database.MachineName.ToLower().Equals(@"(local)"))
					{
						if (_options.Database.UseInstance)
						{
							string serviceName = @"MSSQL$" + _options.Database.InstanceName;
							return new string[] { serviceName };
						}
						else
						{
							return new string[] { "MSSQLSERVER" };
						}
					}
				}
				return new string[] {};
			}
		}

		/// <summary>
		/// Each worker has a done flag and an exception slot. The flags are volatile so the polling
		/// loop sees the worker's final write. Each worker stores its exception before its finally
		/// sets the flag, so the slot is filled by the time the loop ends.
		/// </summary>
		private volatile bool _startDone = false;
		private volatile bool _initDBDone = false;
		private volatile bool _updateConfigDone = false;
		private Exception _startException = null;
		private Exception _initDBException = null;
		private Exception _updateConfigException = null;


		/// <summary>
		/// Any exception is reported here and turned into false, so Commit only sees success or
		/// failure.
		/// </summary>
		private bool SetupPostServiceStart()
		{
			bool success = false;

			try
			{
				PostServiceStartPipeline postServiceStateInstaller = _pipelineFactory.CreatePostServiceInstaller(_options);
				success = postServiceStateInstaller.Install(_options);
			}
			catch (Exception e)
			{
				ErrorHandler.HandleException(e);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Same contract as SetupPostServiceStart: a false return, whether from the pipeline or
		/// from a reported exception, makes Run roll back.
		/// </summary>
		private bool SetupPostDatabase()
		{
			bool success = false;

			try
			{
				PostDatabaseInstallPipeline pipeline = _pipelineFactory.CreatePostDatabaseInstaller(_options);
				success = pipeline.Install(_options);
			}
			catch (Exception e)
			{
				ErrorHandler.HandleException(e);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Unlike the other two pipelines, Install here takes no arguments; the options go to the
		/// factory only.
		/// </summary>
		private bool SetupDatabase()
		{
			bool success = false;

			try
			{
				Program.Toolkit.StartWait("Initializing...");
				Program.Toolkit.EndWait();

				DatabaseInstallPipeline pipeline = _pipelineFactory.CreateDatabaseInstaller(_options);
				success = pipeline.Install();
			}
			catch (Exception e)
			{
				ErrorHandler.HandleException(e);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Runs InitializeDatabaseAsync on a background thread with the same wait pattern as
		/// Commit. Its exception is rethrown here so Run can roll back and report.
		/// </summary>
		private void InitializeDatabase()
		{
			try
			{
				InstallPipeline.ShowPleaseWait("Initializing DrareTro Server Database...");

				_initDBDone = false;
				_initDBException = null;

				Thread workerThread = new Thread(new ThreadStart(InitializeDatabaseAsync));
				workerThread.IsBackground = true;
				workerThread.Name = "Initializing DrareTro Database";
				workerThread.Start();

				while (!_initDBDone)
				{
					System.Threading.Thread.Sleep(1);
					Program.Toolkit.DoEvents();
				}
				if (_initDBException != null)
				{
					throw _initDBException;
				}
			}
			finally
			{
				InstallPipeline.HidePleaseWait();
			}
		}

		/// <summary>
		/// Seeds the database for the configured domain. When the built-in user manager is chosen,
		/// it creates or updates the admin user and gives it the admin role. It then creates the
		/// all-users managed group if the saved domain enables it. Failures of the admin steps go
		/// to _initDBException; failures of the all-users step are only traced.
		/// </summary>
		private void InitializeDatabaseAsync()
		{
			try
			{
				try
				{
					// The cache is cleared and the shared data-access settings point at the
					// service connection before any data call below runs.
					DataAccessLibraryBase.InvalidateCache();
					DataAccessLibraryBase.ConnectionString = _options.Database.ServiceConnectionString;
					DataAccessLibraryBase.AdminConnectionString = _options.Database.ServiceConnectionString;
					DataAccessLibraryBase.DataHelperAssembly = "Raldatro.DrareTro.Server.ServerCore.dll";
					DataAccessLibraryBase.DataHelperTypeName = _options.Database.DataHelperTypeName;
					DataAccessLibraryBase.DataHelperTypeVersion = _options.Database.DataHelperTypeVersion;
					
                    // The admin user and role are created only for the DrareTro user manager.
                    if(_options.Configuration.UserManager == UserManagerEnum.DrareTro)
                    {
                        // Bare JID for the admin: user name at the XMPP domain with an empty
                        // resource.
                        JabberID jid = new JabberID(_options.Configuration.AdminUserName, _options.Configuration.XMPPDomain, String.Empty);
                        CreateUser(jid, _options.Configuration.AdminPassword);
                        AddRoleToUserViaDatabase(jid, _options.Configuration.AdminRole);
                    }
					try
					{
						XmlDocument result = new XmlDocument();
						result.Load(Path.Combine(_options.InstallDirectory, "Configuration.xml"));

						XmlElement elementServer = (XmlElement)result.SelectSingleNode("/configuration/DrareTro_Server/server");

						// The domain element is matched by its name attribute. With no match the
						// method returns early, and the outer finally still marks the work done.
						XmlElement elementDomain = (XmlElement)elementServer.SelectSingleNode(String.Format("domain[@name='{0}']", _options.Configuration.XMPPDomain));
						
						if(null == elementDomain)
						{
							return;
						}

						DomainProperties domainProperties = new DomainProperties();
						domainProperties.SetProperties(elementDomain);
						if (domainProperties.EnableAllUsersRole)
						{
							// The group's identity is built from "allusers" and the domain's
							// server name, and the domain's AllUsersRole is passed in two of the
							// arguments.
							int createResult = ManagedGroups.CreateManagedGroupRoleMemberOwner(
								new JabberID("allusers", domainProperties.ServerDomainName, String.Empty).ToString(),
								domainProperties.AllUsersRole,
								domainProperties.ServerDomainName,
								"This is a special roster that contains all users registered to this domain.",
								true,
								true,
								false,
								domainProperties.AllUsersRole,
								domainProperties.UserManager.ManagedGroupItemRoleTypeId,
								domainProperties.UserManager.ManagedGroupOwnerRoleTypeId);
							// A result below 101 is treated as failure. This exception is caught
							// by the catch just below and only traced, so it doesn't abort the
							// run.
							if (createResult < 101)
							{
								throw new ApplicationException("All Users Managed Group for Role (with Member and Owner) Not Created");
							}
						}
					}
					catch (Exception exception)
					{
						WTrace.TraceError(GetType(), "All Users Initialization failed.  Expection below:\n{0}", exception);
					}
				}
				catch (ThreadAbortException)
				{}
				catch (Exception e)
				{
					_initDBException = e;
				}
			}
			finally
			{
				_initDBDone = true;
			}
		}


		/// <summary>
		/// Makes sure the user holds the named role, first creating the role type on the user's
		/// server if it is missing. Role names match exactly, case-sensitively. Each write is
		/// followed by a re-read, and a row still missing after creation throws. Running it again
		/// for a user who already has the role changes nothing.
		/// </summary>
		private void AddRoleToUserViaDatabase(JabberID fullUserJID, string roleName)
		{
			DataSet dsRoles = Types.ReadRoleTypeByName(roleName, fullUserJID.Server);
			int testRoleTypeId = 0;
			bool roleTestCreated = false;
			foreach (DataRow row in dsRoles.Tables[0].Rows)
			{
				if (Convert.ToString(row["RoleTypeName"]).Equals(roleName))
				{
					testRoleTypeId = Convert.ToInt32(row["RoleTypeID"]);
					roleTestCreated = true;
					break;
				}
			}
			if (!roleTestCreated)
			{
				Types.CreateRoleType(roleName, fullUserJID.Server, true);
				dsRoles = Types.ReadRoleTypeByName(roleName, fullUserJID.Server);
				foreach (DataRow row in dsRoles.Tables[0].Rows)
				{
					if (Convert.ToString(row["RoleTypeName"]).Equals(roleName))
					{
						testRoleTypeId = Convert.ToInt32(row["RoleTypeID"]);
						roleTestCreated = true;
						break;
					}
				}
				if (!roleTestCreated)
				{
					throw new Exception("Role Not Created");
				}
			}

			//Determine if the user has the role already, and if they don't, give it to them.
			bool alreadyHasRole = false;
			// The user's roles are compared by the RoleTypeID found above, not by name.
			dsRoles = XMPPUserRoles.ReadXMPPUserRolesByUserJID(fullUserJID.ToString());
			foreach (DataRow row in dsRoles.Tables[0].Rows)
			{
				if (Convert.ToInt32(row["RoleTypeID"]) == testRoleTypeId)
				{
					alreadyHasRole = true;
					break;
				}
			}
			if (alreadyHasRole)
			{
				return;
			}

			XMPPUserRoles.CreateXMPPUserRole(fullUserJID.ToString(), testRoleTypeId, DateTime.Now);

			roleTestCreated = false;
			dsRoles = XMPPUserRoles.ReadXMPPUserRolesByUserJID(fullUserJID.ToString());
			foreach (DataRow row in dsRoles.Tables[0].Rows)
			{
				if(Convert.ToInt32(row["RoleTypeID"]) == testRoleTypeId)
				{
					roleTestCreated = true;
					break;
				}
			}
			if (!roleTestCreated)
			{
				throw new Exception("Added role was not found on user");
			}
		}

		/// <summary>
		/// Creates the admin account, or updates it when exactly one row exists for the JID. The
		/// hash comes from the user name, server and plain password through the DIGEST-MD5 helper.
		/// Zero or several rows lead to registration. A failure while reading or updating is
		/// swallowed and leaves createUser true, so registration is attempted then as well.
		/// </summary>
		private void CreateUser(JabberID userJID, string plainPassword)
		{
			string hashPassword = DigestMD5AuthMechanism.CreateUserRealmSecretHashAsHexString(
				userJID.UserName, userJID.Server, plainPassword);

			bool createUser = true;
			try
			{				
				using (DataSet dsResult = GatewayXMPPUsers.ReadGatewayXMPPUserByID(userJID.ToString()))
				{
					if (dsResult.Tables[0].Rows.Count == 1)
					{
						GatewayXMPPUsers.UpdateGatewayXMPPUser(userJID.ToString(), userJID.UserName, plainPassword, hashPassword, String.Empty);
						createUser = false;
					}
				}
			}
			catch
			{}

			if (createUser)
			{
				GatewayXMPPUsers.RegisterGatewayXMPPUserAccount(userJID.ToString(), 
					userJID.Server, userJID.UserName, userJID.UserName, plainPassword, hashPassword, String.Empty,
					Constants.NullDateValue, Constants.NullDateValue);
			}
		}


		/// <summary>
		/// Writes the database connection settings into the server element and into every
		/// MultiUserChat and PubSub gateway element. The rest of Configuration.xml is left as it
		/// is. Runs on the calling thread.
		/// </summary>
		private void UpdateDatabaseOptionsInConfigurationFile()
		{
			XmlDocument doc = new XmlDocument();
			string path = _options.InstallDirectory;
			doc.Load(Path.Combine(path, "Configuration.xml"));
			XmlElement server = (XmlElement)doc.SelectSingleNode("/configuration/DrareTro_Server/server");
			server.SetAttribute("connectionstring", _options.Database.ServiceConnectionString);
			server.SetAttribute("datahelperassembly", _options.Database.DataHelperAssembly);
			server.SetAttribute("datahelpertypename", _options.Database.DataHelperTypeName);
			server.SetAttribute("datahelpertypeversion", ConvertDataSourceVersionToString(_options.Database.DataHelperTypeVersion));

			// Gateways are matched by their exact type attribute; if none match, nothing is
			// written for them.
			XmlNodeList gatewaysMUC = doc.SelectNodes("/configuration/DrareTro_Server/server/gateway[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.MultiUserChatGateway']");
			foreach (XmlElement gateway in gatewaysMUC)
			{
				gateway.SetAttribute("connectionstring", _options.Database.ServiceConnectionString);
				gateway.SetAttribute("datahelperassembly", _options.Database.DataHelperAssembly);
				gateway.SetAttribute("datahelpertypename", _options.Database.DataHelperTypeName);
				gateway.SetAttribute("datahelpertypeversion", ConvertDataSourceVersionToString(_options.Database.DataHelperTypeVersion));
			}
			XmlNodeList gatewaysPubSub = doc.SelectNodes("/configuration/DrareTro_Server/server/gateway[@type='Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PubSubGateway']");
			foreach (XmlElement gateway in gatewaysPubSub)
			{
				gateway.SetAttribute("connectionstring", _options.Database.ServiceConnectionString);
				gateway.SetAttribute("datahelperassembly", _options.Database.DataHelperAssembly);
				gateway.SetAttribute("datahelpertypename", _options.Database.DataHelperTypeName);
				gateway.SetAttribute("datahelpertypeversion", ConvertDataSourceVersionToString(_options.Database.DataHelperTypeVersion));
			}
			
			string outPath = Path.Combine(path, "Configuration.xml");
			doc.Save(outPath);
		}

		/// <summary>
		/// Runs UpdateConfigurationFileAsync on a background thread with the same wait-and-rethrow
		/// pattern as InitializeDatabase.
		/// </summary>
		private void UpdateConfigurationFile()
		{
			try
			{
				InstallPipeline.ShowPleaseWait("Saving your chosen configuration...");

				_updateConfigDone = false;
				_updateConfigException = null;

				Thread workerThread = new Thread(new ThreadStart(UpdateConfigurationFileAsync));
				workerThread.IsBackground = true;
				workerThread.Name = "Updating DrareTro Configuration File";
				workerThread.Start();

				while (!_updateConfigDone)
				{
					System.Threading.Thread.Sleep(1);
					Program.Toolkit.DoEvents();
				}
				if (_updateConfigException != null)
				{
					throw _updateConfigException;
				}
			}
			finally
			{
				InstallPipeline.HidePleaseWait();
			}
		}


		/// <summary>
		/// Rewrites Configuration.xml from the wizard's choices. It updates the database attributes
		/// and the main domain's properties, then the registration options, S2S settings, StartTLS
		/// entries and gateway connection settings, and saves over the same file. The domain
		/// properties cover the logging exclusion, the admin role on system policies, the user
		/// manager and, on fresh installs, the default gateway configs and agents. Any exception is
		/// stored for UpdateConfigurationFile to rethrow.
		/// </summary>
		private void UpdateConfigurationFileAsync()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				string path = _options.InstallDirectory;
				
				doc.Load(Path.Combine(path, "Configuration.xml"));
				
				XmlElement server = (XmlElement)doc.SelectSingleNode("/configuration/DrareTro_Server/server");

				server.SetAttribute("connectionstring", _options.Database.ServiceConnectionString);
				server.SetAttribute("datahelperassembly", _options.Database.DataHelperAssembly);
				server.SetAttribute("datahelpertypename", _options.Database.DataHelperTypeName);
				server.SetAttribute("datahelpertypeversion", ConvertDataSourceVersionToString(_options.Database.DataHelperTypeVersion));

				XmlElement domain = (XmlElement)server.SelectSingleNode(String.Format("domain[@name='{0}']", _options.Configuration.XMPPDomain));
				
				DomainProperties domainProperties = new DomainProperties();
				// With no domain element of the configured name, the first domain element is
				// reused or a new one is appended. Its existing settings are not read, so only the
				// defaults below and the later changes go into it.
				if(domain == null)
				{
					//NOTE: We keep the logic if the domain doesn't exist here.  It is only useful for fresh installs.

					domain = server["domain"];
					if (null == domain)
					{
						domain = server.OwnerDocument.CreateElement("domain");
						server.AppendChild(domain);
					}
					
					
					domainProperties.AllowManagedRosters = true;
					domainProperties.AllowUnManagedRosters =true;
					domainProperties.AllowCompression = false;
				}
				else
				{
					// An existing domain keeps its saved settings, which the steps below then
					// change.
					domainProperties.SetProperties(domain); // we will now re-set the properties
				}
				
				domainProperties.ServerDomainName = _options.Configuration.XMPPDomain;

				// add the administration component to the administration domain
				// configuration.. as an exclusion
				string adminExclusion = String.Format("administration.{0}", 
					_options.Configuration.XMPPDomain).ToLower();

				// Example: domain Example.COM gives "administration.example.com". The check keeps
				// reruns from adding the same exclusion twice.
				if (!domainProperties.PacketLogging.ContainsDomainExclusion(adminExclusion))
				{
					domainProperties.PacketLogging.AddDomainExclusion(adminExclusion);
				}

				// now find all policies... that are not default, and add the configured
				// admin roll to them...

				Assembly serverCoreAssembly = typeof(SessionManager).Assembly;
				Assembly adminGatewayAssembly = typeof(DrareTro.Server.AdministrationGateway.AdminGateway).Assembly;
				Assembly userDirectoryAssembly = typeof(DrareTro.Server.UserDirectory.UserDirectoryComponent).Assembly;
				Assembly multiUserChatAssembly = typeof(DrareTro.Server.ServerCore.Gateways.MultiUserChat.MultiUserChatGateway).Assembly;
				Assembly pubSubAssembly = typeof(DrareTro.Server.Gateways.PublishSubscribe.PubSubGateway).Assembly;

				DrareTro.Server.ServerCore.Security.Policies.Policies serverCorePolicies = DrareTro.Server.ServerCore.Security.Policies.Policies.ScanAssembly(serverCoreAssembly);
				DrareTro.Server.ServerCore.Security.Policies.Policies adminGatewayPolicies = DrareTro.Server.ServerCore.Security.Policies.Policies.ScanAssembly(adminGatewayAssembly);
				DrareTro.Server.ServerCore.Security.Policies.Policies userDirectoryPolicies = DrareTro.Server.ServerCore.Security.Policies.Policies.ScanAssembly(userDirectoryAssembly);
				DrareTro.Server.ServerCore.Security.Policies.Policies multiUserChatPolicies = DrareTro.Server.ServerCore.Security.Policies.Policies.ScanAssembly(multiUserChatAssembly);
				DrareTro.Server.ServerCore.Security.Policies.Policies pubSubPolicies = DrareTro.Server.ServerCore.Security.Policies.Policies.ScanAssembly(pubSubAssembly);

				// Policies from the server core and four component assemblies are pooled so one
				// pass covers all of them.
				Policies allPolicies = new Policies();
				allPolicies.AddRange(serverCorePolicies);
				allPolicies.AddRange(adminGatewayPolicies);
				allPolicies.AddRange(userDirectoryPolicies);
				allPolicies.AddRange(multiUserChatPolicies);
				allPolicies.AddRange(pubSubPolicies);

				foreach (Policy policy in allPolicies.ActualPolicies().Values)
				{
					if (!policy.ApplyByDefault && policy.PolicyType == DrareTro.Administration.Policies.PolicyTypes.System)
					{
						// The configured admin role is mapped to each such policy by policy name
						// in the domain's mapping.
						domainProperties.PolicyToRoleMapping.AddRoleToPolicy(policy.Name, _options.Configuration.AdminRole);
					}
				}

				// DrareTro, ActiveDirectory and NT each get a fresh config object, dropping any
				// earlier one. LDAP reuses an existing LDAP config, so settings that LDAPOptions
				// doesn't apply are kept. Any other value leaves UserManagerConfig unchanged.
				switch (_options.Configuration.UserManager)
				{
					case UserManagerEnum.DrareTro:
						
						DrareTroUserManagerConfig config = new DrareTroUserManagerConfig();
						domainProperties.UserManagerConfig = config;
						break;
					case UserManagerEnum.ActiveDirectory:
						
						ActiveDirectoryUserManagerConfig adConfig = new ActiveDirectoryUserManagerConfig();
						adConfig.AuthDomain = _options.Configuration.AuthDomain;

						domainProperties.UserManagerConfig = adConfig;
						break;
					case UserManagerEnum.LDAP:

						LDAPUserManagerConfig ldapConfig = null;
						if (domainProperties.UserManagerConfig == null || !(domainProperties.UserManagerConfig is LDAPUserManagerConfig))
						{
							ldapConfig = new LDAPUserManagerConfig();
							domainProperties.UserManagerConfig = ldapConfig;
						}
						else
						{
							ldapConfig = (LDAPUserManagerConfig)domainProperties.UserManagerConfig;
						}
						_options.Configuration.LDAPOptions.ApplyToUserManagerConfig(ldapConfig);
						
						break;
					case UserManagerEnum.NT:

						NTUserManagerConfig ntConfig = new NTUserManagerConfig();
						ntConfig.AuthDomain = _options.Configuration.AuthDomain;

						domainProperties.UserManagerConfig = ntConfig;
						break;
				}

				// Only fresh installs add these, so upgrades and reconfigures don't add them a
				// second time. Example: domain example.com gives agents at conference.example.com,
				// users.example.com and pubsub.example.com.
				if (_options.UpdateType == UpdateTypeEnum.FreshInstall)
				{
					// Add in Configuration for the Multi-User Chat Gateway for every domain
					domainProperties.ComponentDomainConfigurations.Add(MultiUserChatDomainConfig.GetDefaultConfig());
					// Add in Configuration for the Pubsub Gateway for every domain
					domainProperties.ComponentDomainConfigurations.Add(PublishSubscribeDomainConfig.GetDefaultConfig());
						
					domainProperties.GlobalAgents.Add(new DrareTro.Core.IQ.Agent.Agent(
						"Multi-User Chat",
						"A DrareTro Multi-User Chat Server",
						"public",
						JabberID.Parse("conference." + domainProperties.ServerDomainName),
						false,
						true));
					domainProperties.GlobalAgents.Add(new DrareTro.Core.IQ.Agent.Agent(
						"User Directory",
						"Contains a directory of all users on this domain",
						"jud",
						JabberID.Parse("users." + domainProperties.ServerDomainName),
						true,
						false));
					domainProperties.GlobalAgents.Add(new DrareTro.Core.IQ.Agent.Agent(
						"Publish Subscribe",
						"A publish Subscribe Server",
						"jud",
						JabberID.Parse("pubsub." + domainProperties.ServerDomainName),
						false,
						false));
				}

				// Writes the collected domain properties back into the domain element; this must
				// come after every domainProperties change above.
				domainProperties.GetProperties(domain);
				//jabbergateway.jep77
				XmlNode jep77 = doc.SelectSingleNode("/configuration/DrareTro_Server/server/gateway/jabbergateway/jep77");
				XmlElement jep77Element = jep77 as XmlElement;
				if(null != jep77Element)
				{
					// Booleans are written through ToString as "True" or "False".
					jep77Element.SetAttribute("enabled", _options.Configuration.OpenRegistration.ToString());
					jep77Element.SetAttribute("redirectonregister", _options.Configuration.OpenRegistrationRedirect.ToString());
					jep77Element.SetAttribute("redirectonregistertarget", _options.Configuration.OpenRegistrationRedirectTarget);
					jep77Element.SetAttribute("enablepasswordchange", _options.Configuration.OpenRegistrationChangePassword.ToString());
					
					// This replaces the enablepasswordchange value written just above, so the
					// attribute ends up True only for the DrareTro user manager.
					if (UserManagerEnum.DrareTro == _options.Configuration.UserManager)
					{
						jep77Element.SetAttribute("enablepasswordchange", bool.TrueString);
					}
					else
					{
						jep77Element.SetAttribute("enablepasswordchange", bool.FalseString);
					}
				}
				
				// With S2S off, the listener whose port attribute is 5269 is removed and the s2s
				// gateway is disabled. Either step is skipped when its node is absent.
				if (!_options.Configuration.S2SEnabled)
				{
					// delete the s2s ports
					XmlElement node = (XmlElement)doc.SelectSingleNode("/configuration/DrareTro_Server/server/listener[@port='5269']");
					if (node != null)
					{
						node.ParentNode.RemoveChild(node);
					}
					node = (XmlElement)doc.SelectSingleNode("/configuration/DrareTro_Server/server/gateway[@prefix='s2s']");
					if (node != null)
					{
						node.SetAttribute("enabled", "false");
					}
				}
				else
				{
					// s2s enabled..
					XmlElement certificateValidationNode = (XmlElement)doc.SelectSingleNode("/configuration/DrareTro_Server/server/gateway[@prefix='s2s']/certificatevalidation");
					if (certificateValidationNode != null)
					{
						certificateValidationNode.SetAttribute("enabled", _options.Configuration.S2SCertificateValidation.ToString());
					}
				}

				// Each TLS entry updates the StartTLS element for its domain or appends a new one.
				// Setting the domain attribute lets later runs find the new element by domain.
				foreach (TLSConfig tls in _options.Configuration.TLSConfigs)
				{
					XmlElement accountsNode = (XmlElement)doc.SelectSingleNode(String.Format(@"/configuration/DrareTro_Server/server/StartTLS[@domain='{0}']", tls.Config.Domain));
		
					if (accountsNode == null)
					{
						// we must create a new accounts tag
						accountsNode = doc.CreateElement("StartTLS");
						server.AppendChild(accountsNode);
					}

					accountsNode.SetAttribute("enabledfors2s", tls.Config.EnabledForS2S.ToString());
					accountsNode.SetAttribute("requiredfors2s", tls.Config.RequiredForS2S.ToString());
					accountsNode.SetAttribute("enabledforc2s", tls.Config.EnabledForC2S.ToString());
					accountsNode.SetAttribute("requiredforc2s", tls.Config.RequiredForC2S.ToString());
					accountsNode.SetAttribute("certificatefile", tls.Config.CertificateFile);
					accountsNode.SetAttribute("certificatepassword", tls.Config.CertificatePassword);
					accountsNode.SetAttribute("domain", tls.Config.Domain);

					// add in the TLS port *only* to the main domain's <listener> node

					if (tls.Config.Domain.Equals(_options.Configuration.XMPPDomain,StringComparison.InvariantCultureIgnoreCase))
					{
						// Only an entry whose domain equals the main XMPP domain, ignoring case,
						// reaches here. The 5223 listener gets the certificate when C2S is enabled
						// and is removed otherwise.
						XmlElement tlsNode = (XmlElement)doc.SelectSingleNode("/configuration/DrareTro_Server/server/listener[@port='5223']");
						if (tlsNode != null)
						{
							if (tls.Config.EnabledForC2S)
							{
								tlsNode.SetAttribute("certificatefile", tls.Config.CertificateFile);
								tlsNode.SetAttribute("certificatepassword", tls.Config.CertificatePassword);
							}
							else
							{
								tlsNode.ParentNode.RemoveChild(tlsNode);
							}
						}

						// The s2s sasl element follows the main domain's EnabledForS2S setting.
						XmlElement s2sNode = (XmlElement)doc.SelectSingleNode("/configuration/DrareTro_Server/server/gateway[@prefix='s2s']/sasl");
						if (s2sNode != null)
						{
							s2sNode.SetAttribute("enabled", tls.Config.EnabledForS2S.ToString());
						}

					}
				}


				// Same gateway update as UpdateDatabaseOptionsInConfigurationFile, so both
				// branches of Run leave the gateways matching the server.
				XmlNodeList gatewaysMUC = doc.SelectNodes("/configuration/DrareTro_Server/server/gateway[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.MultiUserChatGateway']");
				foreach (XmlElement gateway in gatewaysMUC)
				{
					gateway.SetAttribute("connectionstring", _options.Database.ServiceConnectionString);
					gateway.SetAttribute("datahelperassembly", _options.Database.DataHelperAssembly);
					gateway.SetAttribute("datahelpertypename", _options.Database.DataHelperTypeName);
					gateway.SetAttribute("datahelpertypeversion", ConvertDataSourceVersionToString(_options.Database.DataHelperTypeVersion));
				}
				XmlNodeList gatewaysPubSub = doc.SelectNodes("/configuration/DrareTro_Server/server/gateway[@type='Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PubSubGateway']");
				foreach (XmlElement gateway in gatewaysPubSub)
				{
					gateway.SetAttribute("connectionstring", _options.Database.ServiceConnectionString);
					gateway.SetAttribute("datahelperassembly", _options.Database.DataHelperAssembly);
					gateway.SetAttribute("datahelpertypename", _options.Database.DataHelperTypeName);
					gateway.SetAttribute("datahelpertypeversion", ConvertDataSourceVersionToString(_options.Database.DataHelperTypeVersion));
				}
				

				string outPath = Path.Combine(path, "Configuration.xml");

				// make sure it's not read-only
				FileInfo info = new FileInfo(outPath);
				// The read-only flag is cleared, keeping the other attributes, so Save can
				// overwrite the file.
				if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					info.Attributes = info.Attributes & ~FileAttributes.ReadOnly;
				}

				doc.Save(outPath);
			}
			catch (ThreadAbortException)
			{}
			catch (Exception e)
			{
				_updateConfigException = e;
			}
			finally
			{
				_updateConfigDone = true;
			}
		}


		/// <summary>
		/// Gives the text stored in datahelpertypeversion, which is each enum member's own name,
		/// e.g. MySQL50 gives "MySQL50". Any value not listed gives null.
		/// </summary>
		private string ConvertDataSourceVersionToString(DataAccessHelper.DataSourceVersionsEnum dataSourceVersion)
		{
			switch (dataSourceVersion)
			{
				case DataAccessHelper.DataSourceVersionsEnum.MSSQLServer2000:
					return "MSSQLServer2000";
				case DataAccessHelper.DataSourceVersionsEnum.MSSQLServer2005:
					return "MSSQLServer2005";
				case DataAccessHelper.DataSourceVersionsEnum.MySQL50:
					return "MySQL50";
				case DataAccessHelper.DataSourceVersionsEnum.Oracle9i:
					return "Oracle9i";
				case DataAccessHelper.DataSourceVersionsEnum.Oracle10g:
					return "Oracle10g";
				case DataAccessHelper.DataSourceVersionsEnum.OleDB:
					return "OleDB";
				case DataAccessHelper.DataSourceVersionsEnum.ODBC:
					return "ODBC";
				case DataAccessHelper.DataSourceVersionsEnum.Other:
					return "Other";
				case DataAccessHelper.DataSourceVersionsEnum.PostgreSQL80:
					return "PostgreSQL80";
				default:
					return null;
			}
		}

	}
}
