/*
 * Carries one snapshot of an inbound file's progress as public fields: its state, bytes received,
 * bytes expected and a validity flag, all filled by the internal constructor.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Bytestreams;

namespace Raldatro.DrareTro.Core
{
	public class InboundFileStateChangedEventArgs:EventArgs 
	{
		public FileReceiveStateEnum State;
		public long BytesReceived = 0;
		public long BytesExpected = 0;
		public bool FileIsValid = false;

		internal InboundFileStateChangedEventArgs(FileReceiveStateEnum s, 
			long bReceived, long bExpected, bool isValid)
		{
			State = s;
			BytesReceived = bReceived;
			BytesExpected = bExpected;
			FileIsValid = isValid;
		}
	}
}
