/*
 * DNS resource record types, each member set to its numeric record-type code so values can be cast
 * to and from wire data.
 */
namespace Raldatro.DrareTro.Base.Dns
{
    public enum DnsRecordTypeEnum
    {
        A = 1,
        NS = 2,
        MD = 3,
        MF = 4,
        CNAME = 5,
        SOA = 6,
        MB = 7,
        MG = 8,
        MR = 9,
        WKS = 11,
        PTR = 12,
        MINFO = 14,
        MX = 15,
        RP = 17,
        AFSDB = 18,
        RT = 21,
        SRV = 33,
        UNKNOWN = 255,
    }
}
