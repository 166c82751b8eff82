/*
 * Subscription models run from 100 to 102. WhiteListed aliases WhiteList, and Private aliases
 * Authorize.
 */
namespace Raldatro.DrareTro.Core.PublishSubscribe
{
    public enum PubSubNodeSubscriptionModelEnum
    {
        WhiteList=100,
        Authorize=101,
        Open=102,
        WhiteListed=WhiteList,
        Private=Authorize
    }
}
