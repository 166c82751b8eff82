/*
 * vCard photo formats. Unset fields read as OTHER, the zero value, not GIF.
 */
namespace Raldatro.DrareTro.Core.IQ.vCard
{
    public enum PhotoImageTypes
    {
        OTHER,
        GIF,
        JPEG,
        PNG,
    }
}
