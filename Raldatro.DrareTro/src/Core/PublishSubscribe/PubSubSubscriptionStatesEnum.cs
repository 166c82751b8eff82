 /*
  * Subscription states run from 100 to 103. Each lowercase member aliases its capitalised twin, so
  * either spelling parses to the same value.
  */
 namespace Raldatro.DrareTro.Core.PublishSubscribe
{
    public enum PubSubSubscriptionStatesEnum
    {
        None=100,
        Pending=101,
        Unconfigured=102,
        Subscribed=103,
        none=None,
        pending=Pending,
        unconfigured=Unconfigured,
        subscribed=Subscribed
    }
}
