/*
 * vCard telephone number types, thirteen members. HOME is the zero value and the default.
 */
namespace Raldatro.DrareTro.Core.IQ.vCard
{
    public enum TelephoneNumberType
    {
        HOME,
        WORK,
        VOICE,
        FAX,
        PAGER,
        MSG,
        CELL,
        VIDEO,
        BBS,
        MODEM,
        ISDN,
        PCS,
        PREF

    }
}
