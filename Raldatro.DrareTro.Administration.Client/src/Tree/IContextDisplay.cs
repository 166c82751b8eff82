using System.Windows.Forms;


namespace Raldatro.DrareTro.Administration.Client.Tree
{
  /// <summary>
  /// Implement this if you can return a control for display for a
  /// selected tree node.
  /// </summary>
  public interface IContextDisplay
  {
    /// <summary>
    /// The control which is shown for a selected node.
    /// </summary>
    Control DisplayControl { get; }
  } //Raldatro.DrareTro.Administration.Client.Tree.IContextDisplay
}
