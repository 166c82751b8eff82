using System.Collections.Generic;

namespace Raldatro.Proxy.Server
{
	/// <summary>
	/// Runs a set of listeners. Its listeners are added in code; the settings file and console flag of the
	/// constructor are not read.
	/// </summary>
	public class Proxy
	{
		private readonly List<Listener> _listeners = new List<Listener>();

		public Proxy(string configFile, bool console)
		{
		}

		public void AddListener(Listener listener)
		{
			lock (_listeners)
				_listeners.Add(listener);
		}

		public void Start()
		{
			lock (_listeners)
				foreach (Listener listener in _listeners)
					listener.Start();
		}

		public void Stop()
		{
			lock (_listeners)
				foreach (Listener listener in _listeners)
					listener.Dispose();
		}
	}
}
