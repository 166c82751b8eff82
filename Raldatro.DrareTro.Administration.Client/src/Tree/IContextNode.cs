namespace Raldatro.DrareTro.Administration.Client.Tree
{
  /// <summary>
  /// Implement this interface if an object is associated with an
  /// enhanced tree node.
  /// </summary>
  public interface IContextNode
  {
    /// <summary>
    /// The enhanced tree node associated with this object.
    /// </summary>
    EnhancedTreeNode ContextNode { get; }
  } //Raldatro.DrareTro.Administration.Client.Tree.IContextNode
}
