using System;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Hands the raw bytes received on byte stream sockets to the byte stream connectors.
	/// </summary>
	public class ByteStreamReceiver : StreamParser
	{
		public ByteStreamReceiver(PacketProcessor packetProc) : base(packetProc)
		{
		}

		public override void ParseData(XMPPBuffer dataToParse, long socketID)
		{
			if (!UnPaused)
				SpinWaitUnPaused();
			if (Shutdown || dataToParse.Length == 0)
				return;
			byte[] data = dataToParse.ToArray();
			PacketProcessor.OnIncomingData(ref data, socketID);
		}
	}
}
