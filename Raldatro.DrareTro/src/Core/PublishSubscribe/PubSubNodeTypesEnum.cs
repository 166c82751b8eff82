/*
 * Node types: LeafNode is 100 and CollectionNode is 101. No member is zero.
 */
namespace Raldatro.DrareTro.Core.PublishSubscribe
{
    public enum PubSubNodeTypesEnum
    {
        LeafNode=100,
        CollectionNode=101
    }
}
