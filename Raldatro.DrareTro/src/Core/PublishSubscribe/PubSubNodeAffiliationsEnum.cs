/*
 * Node affiliations run from 100 to 103. Member aliases None (102), so both names give one value.
 */
namespace Raldatro.DrareTro.Core.PublishSubscribe
{
    public enum PubSubNodeAffiliationsEnum
    {
        None=102,
        Owner=100,
        OutCast=103,
        Publisher=101,
        owner=Owner,
        publisher=Publisher,
        Publish=Publisher,
        Member=None,
        Outcast=OutCast,
        outcast=OutCast
    }
}
