/*
 * Carries a file send state and the counts of bytes sent and bytes to send as event data, which
 * only this assembly can create.
 */
using System;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Summary description for OutboundFileStateChangedEventArgs.
	/// </summary>
	public class OutboundFileStateChangedEventArgs : EventArgs
	{
		internal OutboundFileStateChangedEventArgs(FileSendStateEnum s, long bSent, long bToSend)
		{
			State = s;
			BytesSent = bSent;
			BytesToSend = bToSend;
		}
        
		public FileSendStateEnum State;
		public long BytesSent;
		public long BytesToSend;
	}
}
