/*
 * A Windows Forms dialog for a JIDMultiField that declares a list box of addresses with Add,
 * Remove and Clear buttons, matching context-menu items and a tooltip component, next to the field
 * and the Session it was opened with. The click handlers come in button and menu pairs beside
 * private Add, Remove and Clear methods, and DataBind is exposed publicly next to the DataSource
 * property. Dispose releases the designer component container before the base form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using System.Diagnostics;

namespace Raldatro.DrareTro.Administration 
{
	public class JIDMultiFieldDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// The field passed to the constructor and the session it was opened with.
		/// </summary>
		JIDMultiField _fld;
		Session _cnn;
		private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Button btnClear;
        internal System.Windows.Forms.Button btnRemove;
        internal System.Windows.Forms.Button btnAdd;
        internal System.Windows.Forms.ListBox lstJIDs;
        internal System.Windows.Forms.Button btnOK;
        internal System.Windows.Forms.Button btnCancel;
		internal ContextMenu mnuJIDs;
		internal MenuItem mnuAdd;
		internal MenuItem mnuRemove;
		internal MenuItem mnuClear;
		internal ToolTip jidToolTips;

		public JIDMultiFieldDialog(Session cnn, string title, JIDMultiField fld)
		{
			
		}

		protected override void Dispose( bool disposing )
		{
			// Only a Dispose(true) call, not the finalizer path, releases the managed components
			// container.
			if( disposing )
			{
				// components stays null when no designer container was created, so it is checked
				// before disposal.
				if (components != null)
				{
					components.Dispose();
				}
			}
			// The base form is disposed in both the disposing and the finalizer case.
			base.Dispose( disposing );
			
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			
		}

		public JIDMultiField DataSource
		{
			[DebuggerStepThrough()]
			get { return null; }
			set { }
		}

		public void DataBind()
		{
			
		}

		private void Add()
		{
			
		}

		private void Remove()
		{
			
		}

		private void Clear()
		{
			
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			
		}

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			
		}

		private void mnuAdd_Click(object sender, System.EventArgs e)
		{
			
		}

		private void mnuRemove_Click(object sender, System.EventArgs e)
		{
			
		}

		private void mnuClear_Click(object sender, System.EventArgs e)
		{
			
		}

	}
}
