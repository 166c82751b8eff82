/*
 * Pairs a caller-supplied monitor object with a private lock, so a thread holding that monitor can
 * give it up, block until Pulse or PulseAll, then take it back.
 */
namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	public class CV 
	{
		private readonly object syncLock = new object();
		private readonly object m;

		public CV(object m)
		{
			lock(syncLock)
			{
				this.m = m;
			}
		}

		public void Pulse()
		{
			lock(syncLock)
			{
				System.Threading.Monitor.Pulse(syncLock);
			}
		}

		public void PulseAll()
		{
			lock(syncLock)
			{
				System.Threading.Monitor.PulseAll(syncLock);
			}
		}

		public void Wait()
		{
			bool monitorReleased = false;
			try
			{
				lock(syncLock)
				{
					// Exit runs while syncLock is held, so a Pulse cannot slip in between
					// releasing m and starting to wait. The caller must already hold m; otherwise
					// Exit throws and m is not re-entered.
					System.Threading.Monitor.Exit(m);
					monitorReleased = true;
					
					System.Threading.Monitor.Wait(syncLock);
				}
			}
			finally
			{
				if (monitorReleased)
				{
					System.Threading.Monitor.Enter(m);
				}
			}
		}
	}
}
