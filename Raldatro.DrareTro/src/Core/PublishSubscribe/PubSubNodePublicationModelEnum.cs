/*
 * Publication models run from 100 to 102. OpenPublishing aliases Open.
 */
namespace Raldatro.DrareTro.Core.PublishSubscribe
{
    public enum PubSubNodePublicationModelEnum
    {
        Publishers=100,
        Subscribers=101,
        Open=102,
        OpenPublishing=Open
    }
}
