using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Administration.MultiUserChat;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Edits a room's configuration form and submits it to the room when applied.
    /// </summary>
    public class MUCRoomGeneralPropertyPage : PropertyControl
    {
        private MultiUserChatRoom _room;
        private DataForm _configuration;
        private XDataBoundTabControl _configurationControl = new XDataBoundTabControl { Dock = DockStyle.Fill };

        public MUCRoomGeneralPropertyPage(MultiUserChatRoom room) : base(PropertyTypes.MUCGeneral)
        {
            _room = room;
            DataSource = room;
            Controls.Add(_configurationControl);
        }

        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);
            // The form is fetched here, and OnDataBind only binds what was fetched.
            _configuration = _room.GetConfiguration();
        }

        protected override void OnDataBind(EventArgs e)
        {
            if (InvokeRequired)
            {
                // The tab control may only be bound on the UI thread.
                Invoke(new EmptyDelegate(delegate { OnDataBind(e); }));
                return;
            }
            base.OnDataBind(e);
            _configurationControl.Bind(_configuration, _room.XMPPConnection);
        }

        public override void OnApply()
        {
            // Nothing is sent if no configuration was fetched. The submit form is built from the
            // edited form at the moment of applying.
            if (_configuration != null)
                _room.SetConfiguration(_configuration.CreateSubmitForm());
        }
    }
}
