using System;
using System.Threading;
using QUAREVIA.Framework.Core.Utility;

namespace QUAREVIA.Framework.Core.Components.Host
{
	public class ComponentManagerHost : BaseApplicationHost
	{
		private readonly string _configurationFilePath;
		private readonly TimeSpan _delayBeforeComponentManagerStartUp;

		public ComponentManagerHost(string consoleCaption, string serviceName, string configurationFilePath, TimeSpan delayBeforeComponentManagerStartUp)
			: base(consoleCaption, serviceName)
		{
			_configurationFilePath = configurationFilePath;
			_delayBeforeComponentManagerStartUp = delayBeforeComponentManagerStartUp;
		}

		public ComponentManager ComponentManager { get; } = new ComponentManager();

		protected override void StartCore()
		{
			// Waits this long before loading anything; a zero span starts at once.
			Thread.Sleep(_delayBeforeComponentManagerStartUp);
			Log.Info("Starting components of '{0}'.", _configurationFilePath);
			// Load must come first: Start acts only on components that Load created.
			ComponentManager.Load(_configurationFilePath);
			ComponentManager.Start();
		}

		protected override void StopCore()
		{
			// Stops in reverse order of start.
			ComponentManager.Stop();
		}
	}
}
