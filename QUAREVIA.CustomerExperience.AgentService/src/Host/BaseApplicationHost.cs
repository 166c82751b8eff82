using System;
using System.Threading;
using QUAREVIA.Framework.Domain.DataContract.Exceptions;

namespace QUAREVIA.Framework.Core.Components.Host
{
	public enum AppRunMode
	{
		Normal,
		Service
	}

	[Serializable]
	public class AnotherInstanceOfAppIsRunningException : QUAREVIAException
	{
		public AnotherInstanceOfAppIsRunningException(string message) : base(message) { }
	}

	public abstract class BaseApplicationHost
	{
		private readonly string _consoleCaption;
		private readonly ManualResetEvent _enterPressed = new ManualResetEvent(false);

		protected BaseApplicationHost(string consoleCaption, string serviceName)
		{
			_consoleCaption = consoleCaption;
			ServiceName = serviceName;
		}

		public string ServiceName { get; }

		public AppRunMode AppRunMode { get; protected set; } = AppRunMode.Normal;

		/// <summary>
		/// StopCore runs even if waiting throws. An exception from StartCore comes before the try,
		/// so StopCore is then skipped.
		/// </summary>
		public void Start()
		{
			StartCore();
			try
			{
				Console.WriteLine(_consoleCaption);
				// A background thread, so a blocked ReadLine does not keep the process alive. When
				// input is closed, ReadLine returns null and Enter never ends the run.
				new Thread(() => { if (Console.ReadLine() != null) _enterPressed.Set(); }) { IsBackground = true }.Start();
				WaitHandle.WaitAny(GetExitWaitHandles());
			}
			finally
			{
				StopCore();
			}
		}

		/// <summary>
		/// Derived hosts may add handles; whichever is signalled first ends Start.
		/// </summary>
		protected virtual WaitHandle[] GetExitWaitHandles()
		{
			return new WaitHandle[] { _enterPressed };
		}

		protected abstract void StartCore();

		protected abstract void StopCore();
	}
}
