/*
 * Tree node for user administration, whose display control is a UserList built around the node.
 * OnGetData creates a UserFactory from the node's Session and checks permissions. OnDataBind then
 * enables New User from CanCreateUser, so UserFactory stays null until data has been fetched. A
 * failed bind removes the node from the tree and rethrows.
 */
using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Users;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.Client.Controls;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
	public class UsersTreeNode : AdministrationPluginTreeNode
	{
		private UserFactory _userFactory;
		private DynamicXDataEmitter _emitter;
		private UserList _userList;
		private EnhancedMenuItem _newUserMenuItem;

		public UsersTreeNode () : base ("Users", AdministrationTreeView.Images.Users)
		{
			_newUserMenuItem = new EnhancedMenuItem ("&New User", new EventHandler (OnNewUser));
			AppendMenuItem (_newUserMenuItem);

			_userList = new UserList (this);
		}

		public override Control DefaultDisplayControl
		{
			get
			{
				return _userList;
			}
		}

		public UserFactory UserFactory
		{
			get
			{
				return (_userFactory);
			}
		}

		public DynamicXDataEmitter Emitter
		{
			get
			{
				return (_emitter);
			}
			set
			{
				_emitter = value;
			}
		}

		protected override void OnGetData (EventArgs e)
		{
			base.OnGetData (e);

			_userFactory = new UserFactory (this.Session);
			_userFactory.CheckPermissions ();

		}

		protected override void OnDataBind (EventArgs e)
		{
			base.OnDataBind (e);

			try
			{
				// If UserFactory is still null or the check fails, the catch below drops this
				// node.
				_newUserMenuItem.Enabled = UserFactory.CanCreateUser;
			}
			catch (Exception)
			{
				Remove ();
				// Rethrows with the original stack so the caller still sees the failure.
				throw;
			}
		}

		public void OnNewUser (object sender, EventArgs e)
		{
			// The using block disposes the dialog once the modal ShowDialog call returns.
			using (Forms.PropertyDialog p = Forms.PropertyDialog.GetUserProperties (UserFactory))
			{
				p.ShowDialog ();
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// Errors from disposing the list are swallowed so base.Dispose still runs.
				try
				{
					if (_userList != null)
					{
						_userList.Dispose ();
						// Clearing the field makes a second Dispose skip the list.
						_userList = null;
					}
				}
				catch
				{
				}

			}
			base.Dispose (disposing);
		}
	}
}
