/*
 * States of a byte stream: not connected, connected, or active.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Gateways.FileTransferProxy
{
	public enum ByteStreamStatusEnum
	{
		NotConnected = 0,
		Connected = 1,
		Active = 2
	}
}
