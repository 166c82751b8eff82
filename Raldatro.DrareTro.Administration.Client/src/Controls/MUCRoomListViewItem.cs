/*
 * Wraps a multi-user chat room as a list view row. The first column shows the room's name, or its
 * JID when the name is empty, and the second column always shows the JID. A multi-line tooltip
 * summarises the description, occupants, subject and language. Rows change only when
 * UpdateSubItems runs, and setting ChatRoom alone does not redraw them.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

using Raldatro.DrareTro.Administration.MultiUserChat;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
  public class MUCRoomListViewItem : ListViewItem
  {
    #region Local Members

    private MultiUserChatRoom _room;
    #endregion //Local Members

    #region Constructors

    public MUCRoomListViewItem()
    {
      ImageIndex = 0;
      // Creates the second column up front so UpdateSubItems can write SubItems[1] without adding
      // it.
      SubItems.Add(string.Empty);
    } //MUCRoomListViewItem

    public MUCRoomListViewItem(MultiUserChatRoom room)
      : this()
    {
      _room = room;
      UpdateSubItems();
    } //MUCRoomListViewItem

    #endregion //Constructors

    #region Members

    public MultiUserChatRoom ChatRoom
    {
      get { return _room; }
      set { _room = value; }
    } //ChatRoom

    #endregion //Members

    #region Methods

    internal void UpdateSubItems()
    {
      if (string.IsNullOrEmpty(_room.Name))
        Text = _room.RoomJID.ToString();
      else
        Text = _room.Name;

      SubItems[1].Text = _room.RoomJID.ToString();

      StringBuilder sb = new StringBuilder();
      // The header line always uses Name, so an empty name gives a line that begins with a space
      // before the JID in parentheses.
      sb.AppendFormat("{0} ({1}){2}", _room.Name, _room.RoomJID, Environment.NewLine);
      if (!string.IsNullOrEmpty(_room.Description))
        sb.AppendFormat("{0}{1}", _room.Description, Environment.NewLine);
      sb.AppendFormat("Occupants: {0}{1}", _room.Occupants, Environment.NewLine);
      if (!string.IsNullOrEmpty(_room.Subject))
        sb.AppendFormat("Subject: {0}{1}", _room.Subject, Environment.NewLine);
      // Lang may be unset or a culture name CultureInfo does not accept; the raw value is shown then.
      string language = _room.Lang;
      try { language = new CultureInfo(_room.Lang).DisplayName; }
      catch (ArgumentException) { }
      // Language is appended last and without a newline, so the tooltip has no trailing blank
      // line.
      sb.AppendFormat("Language: {0}", language);

      ToolTipText = sb.ToString();
    } //UpdateSubItems
    #endregion //Methods
  }
}
