/*
 * Common shape of a DNS answer: owner name, record type and a text form.
 */
using System;

namespace Raldatro.DrareTro.Base.Dns
{
    public interface IDnsAnswer
    {
        string ToString();

        string Name
        {
            get;
        }

        DnsRecordTypeEnum Type
        {
            get;
        }
    }
}
