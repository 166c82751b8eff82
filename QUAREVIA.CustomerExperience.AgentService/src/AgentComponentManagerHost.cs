/*
 * Hosts the agent's component manager, adding extra exit conditions to the base host and guarding
 * against a second running instance. The constructor tries to open a stop-request event made by
 * another process, and GetExitWaitHandles adds that event and the named closed event to the
 * handles the base host waits on. In normal run mode StartCore claims a named mutex before the
 * base startup, and StopCore releases it before the base shutdown, so the mutex is held while the
 * host runs.
 */
namespace QUAREVIA.CustomerExperience.AgentService
{
	using QUAREVIA.CustomerExperience.Common;
	using QUAREVIA.Framework.Core.Components.Host;
	using QUAREVIA.Framework.Core.Utility;
	using System;
	using System.Collections.Generic;
	using System.Security.AccessControl;
	using System.Threading;

	public class AgentComponentManagerHost : ComponentManagerHost
	{
		#region Fields

		/// <summary>
		/// Stays null when the named event is missing or access is denied; only Synchronize rights
		/// are requested.
		/// </summary>
		private readonly EventWaitHandle _agentStopRequestedWaitHandle;
		private Mutex _ceComponentManagerRunningStateMutex;
		/// <summary>
		/// The constructor creates or opens this named event as auto-reset and unsignaled, so it
		/// exists even if no other process made it first.
		/// </summary>
		private readonly EventWaitHandle _cqgicClosedWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, AgentContext.CqgicExitWaitHandleName);

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs an instance of <c>AgentComponentManagerHost</c>.
		/// </summary>
		/// <param name="consoleCaption">Output console window caption.</param>
		/// <param name="configurationFilePath">Configuration file path.</param>
		/// <param name="serviceName">Service name.</param>
		/// <param name="delayBeforeComponentManagerStartUp">Delay before startup.</param>
		public AgentComponentManagerHost(string consoleCaption, string serviceName, string configurationFilePath, TimeSpan delayBeforeComponentManagerStartUp)
			: base(consoleCaption, serviceName, configurationFilePath, delayBeforeComponentManagerStartUp)
		{
			try
			{
				_agentStopRequestedWaitHandle = EventWaitHandle.OpenExisting(AgentContext.GetAgentStopRequestedWaitHandleName(), EventWaitHandleRights.Synchronize);
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				// Ignore the case when CQGIC wasn't able to create the event, so it will be expected that the agent will be closed by timeout.
			}
			catch (UnauthorizedAccessException ex)
			{
				// Access denial is only logged, so the host still starts without the stop-request
				// signal.
				Log.Warn(ex, "Not enough rights to open AgentStopRequestedWaitHandle.");
			}
		}

		#endregion

		#region ComponentManagerHost

		protected override WaitHandle[] GetExitWaitHandles()
		{
			List<WaitHandle> waitHandleList = new List<WaitHandle>(base.GetExitWaitHandles());
			waitHandleList.Add(_cqgicClosedWaitHandle);
			// Added only when the constructor opened it, which keeps null out of the returned
			// array.
			if (_agentStopRequestedWaitHandle != null)
			{
				waitHandleList.Add(_agentStopRequestedWaitHandle);
			}
			return waitHandleList.ToArray();
		}

		protected override void StartCore()
		{
			if (AppRunMode == AppRunMode.Normal)
			{
				try
				{
					string mutexName = AgentContext.MakeInstanceDependentName("CustomerExperienceAgent");

					Log.Debug("Creating mutex with name '{0}'.", mutexName);

					// Passing true asks for initial ownership, but ownership is granted only if
					// this call creates the mutex; createdNew false means another process already
					// has that name.
					_ceComponentManagerRunningStateMutex = new Mutex(true, mutexName, out var createdNew);
					if (!createdNew)
					{
						// Cleared so StopCore does not try to release a mutex this thread never
						// owned.
						_ceComponentManagerRunningStateMutex = null;

						throw new AnotherInstanceOfAppIsRunningException($"Failed to capture the CE Agent '{mutexName}' mutex.");
					}
				}
				catch (AnotherInstanceOfAppIsRunningException)
				{
					// Rethrown so the general handler below does not turn a duplicate instance
					// into a warning.
					throw;
				}
				catch (Exception ex)
				{
					// Any other failure is logged, and startup continues without the
					// single-instance guard.
					Log.Warn(ex, "Failed to check weather another instance of CE Agent is already running.");
				}
			}

			base.StartCore();
		}

		protected override void StopCore()
		{
			if (AppRunMode == AppRunMode.Normal)
			{
				if (_ceComponentManagerRunningStateMutex != null)
				{
					try
					{
						// ReleaseMutex throws if the calling thread does not own the mutex; such
						// failures are only logged so the base stop still runs.
						_ceComponentManagerRunningStateMutex.ReleaseMutex();
					}
					catch (Exception ex)
					{
						Log.Warn(ex, "Failed to release mutex.");
					}
				}
			}

			base.StopCore();
		}

		#endregion
	}
}
