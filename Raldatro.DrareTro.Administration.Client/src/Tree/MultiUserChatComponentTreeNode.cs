/*
 * Represents one multi-user chat component in the administration tree. The node keeps the manager
 * and component JID it was built with, shows "Conference Rooms (jid)" as its title, and adds New
 * Room, Edit Default Room and Refresh menu items. Its display control is a MUCRoomsViewer built
 * around the node itself. Each menu handler forwards to that viewer, but only while no data
 * binding is in progress, so clicks made during a bind are ignored.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.MultiUserChat;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
	public class MultiUserChatComponentTreeNode : AdministrationPluginTreeNode
	{
		private MultiUserChatManager _mgr;
		private JabberID _jid;

		private Raldatro.DrareTro.Administration.Client.Controls.MUCRoomsViewer _mucControl;

		/// <summary>
		/// The title is built from mucComponent.ToString(), so a null component throws before the
		/// fields are set.
		/// </summary>
		public MultiUserChatComponentTreeNode (MultiUserChatManager mucManager, JabberID mucComponent)
			: base (String.Format ("Conference Rooms ({0})", mucComponent.ToString ()),
				AdministrationTreeView.Images.Conference)
		{
			_mgr = mucManager;
			_jid = mucComponent;

			AppendMenuItem ("&New Room", new EventHandler (OnCreateRoom));
			AppendMenuItem ("&Edit Default Room", new EventHandler (OnEditDefaultRoom));
			AppendMenuItem ("R&efresh", new EventHandler (OnRefreshList));
			// The viewer is handed this node after the manager and JID are already assigned, so
			// both are available to it.
			_mucControl = new MUCRoomsViewer (this);
		}

		public MUCRoomsViewer MUCRoomsViewer
		{
			get
			{
				return _mucControl;
			}
		}

		public override string Description
		{
			get
			{
				return "Configure the rooms for this conference component.";
			}
		}

		public MultiUserChatManager MultiUserChatManager
		{
			get
			{
				return _mgr;
			}
		}

		public JabberID ComponentJID
		{
			get
			{
				return _jid;
			}
		}

		public override System.Windows.Forms.Control DefaultDisplayControl
		{
			get
			{
				return this.MUCRoomsViewer;
			}
		}

		protected virtual void OnCreateRoom (object sender, EventArgs e)
		{
			if (!IsDataBinding)
			{
				MUCRoomsViewer.Add ();
			}
		}

		protected virtual void OnRefreshList (object sender, EventArgs e)
		{
			if (!IsDataBinding)
			{
				MUCRoomsViewer.DataBindAsync (true);
			}
		}

		protected virtual void OnEditDefaultRoom (object sender, EventArgs e)
		{
			if (!IsDataBinding)
			{
				MUCRoomsViewer.EditDefaultConfig ();
			}
		}
	}
}
