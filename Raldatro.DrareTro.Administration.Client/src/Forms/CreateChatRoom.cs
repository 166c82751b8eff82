using System;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Administration.MultiUserChat;

namespace Raldatro.DrareTro.Administration.Client.Forms
{
    /// <summary>
    /// Asks the name of a new room of a conference component and lets the room configuration
    /// form be edited; the name must not be one of the component's rooms already. OK creates the
    /// room with the form.
    /// </summary>
    public class CreateChatRoom : GradientForm
    {
        private JabberID _component;
        private MultiUserChatRoomDictionary _rooms;
        private JabberID _roomJID;
        private DataForm _configuration;
        private Session _connection;
        internal TextBox RoomNameTextBox = new TextBox();

        public CreateChatRoom(JabberID component, MultiUserChatRoomDictionary rooms, DataForm configuration, Session connection)
        {
            _component = component;
            _rooms = rooms;
            _configuration = configuration;
            _connection = connection;
            Text = "New Conference Room";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 480);

            Panel top = new Panel { Dock = DockStyle.Top, Height = 36, BackColor = Color.Transparent };
            top.Controls.Add(new Label { Text = "Room name:", Bounds = new Rectangle(8, 11, 80, 20) });
            RoomNameTextBox.SetBounds(90, 8, 200, 20);
            top.Controls.Add(RoomNameTextBox);
            // Shows the component the room name is joined to.
            top.Controls.Add(new Label { Text = "@" + component.ToString(), Bounds = new Rectangle(292, 11, 160, 20) });

            XDataBoundTabControl config = new XDataBoundTabControl { Dock = DockStyle.Fill };
            config.Bind(configuration, connection);

            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36, BackColor = Color.Transparent };
            Button ok = new Button { Text = "&OK", Bounds = new Rectangle(290, 6, 75, 23) };
            Button cancel = new Button { Text = "&Cancel", Bounds = new Rectangle(372, 6, 75, 23), DialogResult = DialogResult.Cancel };
            ok.Click += onOkClick;
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            // The Fill control is added first, so the top and bottom panels dock before it and it
            // takes the rest.
            Controls.Add(config);
            Controls.Add(top);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Stays null until OK has created a room.
        /// </summary>
        public JabberID RoomJID
        {
            get { return _roomJID; }
        }

        private void onOkClick(object sender, EventArgs e)
        {
            try
            {
                // The room JID is the trimmed name at the component's server, with an empty
                // resource.
                JabberID jid = new JabberID(RoomNameTextBox.Text.Trim(), _component.Server, string.Empty);
                if (string.IsNullOrEmpty(jid.UserName))
                    MessageBox.Show(this, "Please enter a room name.", Text);
                else if (_rooms.Contains(jid))
                    MessageBox.Show(this, "A room with this name already exists.", Text);
                else
                {
                    // The JID is set and the dialog closed only after creation returns; if
                    // creation throws, the error is shown, the dialog stays open and RoomJID is
                    // unchanged.
                    createRoom(jid);
                    _roomJID = jid;
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError(this, "Unable to create the room.", ex);
            }
        }

        /// <summary>
        /// Submits the configuration to the new room's JID; the component creates a room that is
        /// not there yet, with the sender as its owner.
        /// </summary>
        private void createRoom(JabberID room)
        {
            new MultiUserChatRoom(room, _connection).SetConfiguration(_configuration.CreateSubmitForm());
        }
    }
}
