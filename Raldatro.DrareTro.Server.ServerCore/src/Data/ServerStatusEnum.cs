/*
 * Numeric codes for a server's online, draining and offline states.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	public enum ServerStatusEnum
	{
		SERVER_ONLINE = 101,
		SERVER_DRAINING = 102,
		SERVER_OFFLINE = 103
	}
}
