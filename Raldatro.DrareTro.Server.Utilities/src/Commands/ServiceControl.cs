using System;
using System.ServiceProcess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Utilities.Commands
{
	[Traceable(TraceLevel.Verbose)]
	public class ServiceControl
	{
		public static void Start()
		{
			StartService();
		}

		public static void Stop()
		{
			StopService();
		}

		/// <summary>
		/// A failed or timed-out stop is swallowed so the start is still attempted; a service that
		/// is already running makes the start return at once.
		/// </summary>
		public static void Restart()
		{
			//Ignore any stopping errors.
			try
			{
				StopService();
			}
			catch{}

			StartService();
		}

		private static void StopService()
		{
			// This array is not read; the lookup below queries the services again.
			ServiceController[] controllers = ServiceController.GetServices();
			ServiceController drareTroService = GetDrareTroService();
			if(drareTroService == null)
				throw new ApplicationException("Unable to find DrareTro Service. Is it installed?");
			drareTroService.Stop();
			int counter = 0;
			// Waits in 10 second slices and gives up after the sixth timeout, about 60 seconds in
			// all.
			while (drareTroService.Status != ServiceControllerStatus.Stopped) 
			{
				try 
				{
					drareTroService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0,0,10));
				}
				catch (System.ServiceProcess.TimeoutException) 
				{
					counter ++;
					if (counter > 5) 
					{
						throw new ApplicationException("Timeout waiting for service to stop");
					}
				}
			}
		}

		private static void StartService()
		{
			ServiceController drareTroService = GetDrareTroService();
			if(drareTroService == null)
				throw new ApplicationException("Unable to find DrareTro Service. Is it installed?");
			// Starting a service that is already running would throw, so that case returns early.
			if(drareTroService.Status == ServiceControllerStatus.Running)
				return;

			drareTroService.Start();
			//Status should change to some "start" mode, but if it doesn't after 5 seconds
			//we'll check to see if the service is still stopped and then error out. We
			//don't take one tick after running because the service could still be starting
			//up.
			try 
			{
				drareTroService.WaitForStatus(ServiceControllerStatus.StartPending, new TimeSpan(0,0,5));
			}
			catch (System.ServiceProcess.TimeoutException) 
			{
				if(drareTroService.Status == ServiceControllerStatus.Running)
					return;
				else
					throw new ApplicationException("Timeout waiting for service to start.  Check the Application Event Log for details.");
			}

			//The service status is is some kind of pending state, wait for up to a 10 second period
			//to see if it will become running.  If it stops without it being 'running', error out.
			try
			{
				drareTroService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0,0,10));
			}
			catch (System.ServiceProcess.TimeoutException)
			{
				// Only a service still starting earns more waiting; a stopping or stopped service
				// is reported as failing to start.
				switch(drareTroService.Status)
				{
					case ServiceControllerStatus.Running:
						return;
					case ServiceControllerStatus.StartPending:
						break;
					case ServiceControllerStatus.Stopped:
					case ServiceControllerStatus.StopPending:
						throw new ApplicationException("Service is stopping unexpectedly.  Check the Application Event Log for details.");
					default:
						throw new ApplicationException("Unable to start the service.  Check the Application Event Log for details.");
				}
				// From here on any further 10 second timeout is fatal, with no retry count.
				while(drareTroService.Status != ServiceControllerStatus.Running)
				{
					try 
					{
						drareTroService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0,0,10));
					}
					catch (System.ServiceProcess.TimeoutException) 
					{
						throw new ApplicationException("Timeout waiting for service to start.  Check the Application Event Log for details.");
					}
				}
			}
		}

		/// <summary>
		/// Matches the exact, case-sensitive service name and returns null when it is not
		/// installed.
		/// </summary>
		private static ServiceController GetDrareTroService()
		{
			ServiceController[] controllers = null;

			controllers = ServiceController.GetServices();

			foreach (ServiceController controller in controllers)
			{
				if (controller.ServiceName == "DrareTro Server")
				{
					return controller;
				}
			}

			return null;
		}
	}
}
