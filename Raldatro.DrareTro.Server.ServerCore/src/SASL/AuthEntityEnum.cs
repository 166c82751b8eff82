/*
 * Names the two SASL authentication sides, client and server.
 */
namespace Raldatro.DrareTro.Server.ServerCore.SASL
{
	public enum AuthEntityEnum
	{
		Client = 0,
		Server = 1
	}
}
