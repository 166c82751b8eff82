using System;
using System.Collections;

namespace Raldatro.DrareTro.Base.Configuration
{
	/// <summary>
	/// The configuration of the packet processor's socket listeners, keyed by "ip:port", and of its buffer pool.
	/// </summary>
	public class BaseConfig
	{
		private BufferPoolConfig _bufferPoolConfig = new BufferPoolConfig();
		private Hashtable _socketListenerConfigs = new Hashtable();

		public BufferPoolConfig BufferPoolConfig
		{
			get { return _bufferPoolConfig; }
		}

		public Hashtable SocketListenerConfigs
		{
			get { return _socketListenerConfigs; }
		}
	}
}
