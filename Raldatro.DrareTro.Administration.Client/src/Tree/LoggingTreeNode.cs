/*
 * Tree node for message archiving that shows a LoggingControl tied to itself. Fetching data
 * creates a PacketLogManager from the session, and binding builds a DynamicXDataEmitter from the
 * manager's logged-packet search form. If binding throws, the node removes itself from the tree.
 * The properties command opens a modal logging properties dialog for the current manager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.PacketLogging;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    public class LoggingTreeNode : AdministrationPluginTreeNode
    {
        private PacketLogManager _logManager;
        private DynamicXDataEmitter _emitter;
        private LoggingControl _loggingControl;
        public LoggingTreeNode() : 
            base("Message Archiving and Auditing", AdministrationTreeView.Images.Repository,true)
        {
            // The display control is created once per node and keeps a reference back to it.
            this._loggingControl = new LoggingControl(this);
        }

        public DynamicXDataEmitter Emitter
        {
            get { return _emitter; }
            set { _emitter = value; }
        }

        public PacketLogManager LogManager
        {
            get { return _logManager; }
        }
        public override Control DefaultDisplayControl
        {
            get
            {
                return this._loggingControl;
            }
        }
        public override string Description
        {
            get
            {
                return "Review message archives.";
            }
        }
        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);
            // Every fetch replaces the manager with a new one for the current session.
            _logManager = new PacketLogManager(Session);
        }
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);
            try
            {
                // With no manager yet, the emitter keeps its previous value, which is null on
                // first bind.
                if (_logManager != null)
                {
                    DataForm getLogForm = _logManager.GetLoggedPacketSearchCriteria;
                    _emitter = new DynamicXDataEmitter(getLogForm);
                }
            }
            catch (Exception )
            {
                // Any failure while getting the search form or building the emitter removes this
                // node rather than reporting an error.
                this.Remove();
            }
        }
        protected override void OnPropertiesClicked(EventArgs e)
        {
            // The dialog is shown modally and closes before the base handler runs.
            PropertyDialog propDlg = PropertyDialog.GetLoggingProperties(_logManager);
            propDlg.ShowDialog();
            base.OnPropertiesClicked(e);
        }
    }
}
