using System.Windows.Forms;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.Users
{
	/// <summary>
	/// List view row that holds a User.
	/// </summary>
	public class UserListViewItem : ListViewItem
	{
		User _user;
		
		public UserListViewItem(User u)
		{
			
		}

		public void Refresh()
		{
			
		}

		public User User
		{
			get { return null; }
		}

		public override string ToString()
		{
			return null;
		}
		
	}
}
