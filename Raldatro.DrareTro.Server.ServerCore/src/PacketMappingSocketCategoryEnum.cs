/*
 * Which socket kinds a packet mapping covers: server, client or any.
 */
namespace Raldatro.DrareTro.Server.ServerCore
{
	public enum PacketMappingSocketCategoryEnum
	{
		Server = 0,
		Client = 1,
		Any = 2
	}
}
