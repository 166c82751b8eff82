using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.MultiUserChat;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
  /// <summary>
  /// Multi-User Chat
  /// </summary>
  public class MultiUserChatTreeNode : AdministrationPluginTreeNode
  {
  
    MultiUserChatManager _mgr;
    
    /// <summary>
    /// This node has no viewer
    /// </summary>
    public override Control DefaultDisplayControl
    {
      get { return null; }
    }   
    /// <summary>
    /// Constructor
    /// </summary>
    public MultiUserChatTreeNode  ()
      : base("Conference Rooms", AdministrationTreeView.Images.Conference)
    {
    }
    
    /// <summary>
    /// Create the manager to get the MUCComponents
    /// </summary>
    protected override void OnGetData(EventArgs e)
    {
      base.OnGetData (e);
      
      // OnDataBind reads _mgr without a null check, so it depends on this having run first on the
      // current session.
      _mgr = new MultiUserChatManager(Session);
    }

    /// <summary>
    /// Enumerate the MUCComponents
    /// </summary>
    protected override void OnDataBind(EventArgs e)
    {
      base.OnDataBind (e);
      
      foreach (Base.JabberID jid in _mgr.MUCComponents)
      {
      }
    }
  }
}
