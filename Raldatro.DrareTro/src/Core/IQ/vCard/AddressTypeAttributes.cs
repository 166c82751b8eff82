/*
 * vCard address type attributes. HOME is the zero value and the default.
 */
namespace Raldatro.DrareTro.Core.IQ.vCard
{
    public enum AddressTypeAttributes
    {
        HOME,
        WORK,
        POSTAL,
        PARCEL,
        DOM,
        INTL,
        PREF
    }
}
