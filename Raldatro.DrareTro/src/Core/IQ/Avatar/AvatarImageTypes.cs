/*
 * Avatar image formats. An unset field reads as GIF, the zero value.
 */
namespace Raldatro.DrareTro.Core.IQ.Avatar
{
    public enum AvatarImageTypes
    {
        GIF,
        JPEG,
        PNG,
    }
}
