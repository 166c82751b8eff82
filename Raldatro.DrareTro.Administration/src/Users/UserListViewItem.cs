/*
 * A list view row for one User, with two columns: the friendly name, or the user-name part of the
 * JID when that is empty, then the full JID.
 */
using System.Windows.Forms;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.Users
{
	public class UserListViewItem : ListViewItem
	{
		User _user;
		
		public UserListViewItem(User u)
		{
			_user = u;
			// SubItems[0] is the item's own text, so this adds SubItems[1] for Refresh to write
			// into.
			SubItems.Add(string.Empty);
			Refresh();
		}

		/// <summary>
		/// Shows the user's name and address in the list's two columns.
		/// </summary>
		public void Refresh()
		{
			// The text is copied, so call Refresh again after the user's names change.
			Text = string.IsNullOrEmpty(_user.FriendlyName) ? _user.JabberID.UserName : _user.FriendlyName;
			SubItems[1].Text = _user.JabberID.ToString();
		}

		public User User
		{
			get { return _user; }
		}

		public override string ToString()
		{
			return _user.ToString();
		}
		
	}
}
