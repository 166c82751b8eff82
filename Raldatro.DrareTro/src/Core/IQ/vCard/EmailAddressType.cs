/*
 * vCard e-mail address types. HOME is the zero value and the default.
 */
namespace Raldatro.DrareTro.Core.IQ.vCard
{
    public enum EMailAddressType
    {
        HOME,
        WORK,
        INTERNET,
        PREF,
        X400
    }
}
