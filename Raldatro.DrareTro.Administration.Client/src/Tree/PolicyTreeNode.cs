/*
 * Shows the "Policies" node of the administration tree, which has a single Refresh menu item that
 * rebinds the node. The node creates one PolicyList control, passing itself to it, and returns
 * that control as its display control. Disposing the node also disposes the control.
 */
namespace Raldatro.DrareTro.Administration.Client.Tree
{
    using System;
    using System.Windows.Forms;

    using Raldatro.DrareTro.Administration.Client.Controls;
    using Raldatro.DrareTro.Administration.Client.Tree;
    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Administration.Client.Forms;
    using Raldatro.DrareTro.Administration.Client.Properties;
    using Raldatro.DrareTro.Administration.ManagedRosters;

    using Raldatro.DrareTro.Core.Extensions.Data.Fields;
    using Raldatro.DrareTro.Core.Extensions.Data.Forms;

    public class PolicyTreeNode : AdministrationPluginTreeNode
    {
        private PolicyList _policiesControl;

        public override Control DefaultDisplayControl
        {
            get { return _policiesControl; }
        }

        public PolicyTreeNode()
            : base("Policies", AdministrationTreeView.Images.Policies)
        {
            AppendMenuItem(new EnhancedMenuItem("R&efresh", new EventHandler(onRefreshClick)));
            // The control is created once, with this node passed in, and the same instance is
            // returned by DefaultDisplayControl until disposal.
            _policiesControl = new PolicyList(this);            
        }

        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);
        }

        private void onRefreshClick(object sender, EventArgs e)
        {
            DataBindAsync(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Any exception thrown while disposing the control is swallowed so that
                // base.Dispose still runs.
                try
                {
                    if (_policiesControl != null)
                    {
                        _policiesControl.Dispose();
                        // Clearing the field makes a second Dispose call skip the control, and
                        // DefaultDisplayControl then returns null.
                        _policiesControl = null;
                    }
                }
                catch { }
            }

            base.Dispose(disposing);
        }
    }
}
