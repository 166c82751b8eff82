/*
 * Declares an internal contract for results that carry the BOSH packet of the request they belong
 * to.
 */
namespace Raldatro.DrareTro.Base.BOSH
{
    interface IAsyncBoshResult
    {
        BOSHPacket BOSHRequest { get; set; }
    }
}
