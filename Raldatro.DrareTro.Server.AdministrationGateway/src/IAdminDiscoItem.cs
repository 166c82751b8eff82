/*
 * Discovery entity contract for admin gateway items, adding a JID name and a flag for whether a
 * resource is required.
 */
using System.Net.Sockets;
namespace Raldatro.DrareTro.Server.AdministrationGateway
{
    public interface IAdminDiscoItem : Raldatro.DrareTro.Server.ServerCore.IDiscoveryEntity
    {
        string JIDName { get; }
        bool RequiresResource { get; }
    }
}
