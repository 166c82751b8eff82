/*
 * Shows a form in which a FindUsersControl lists users and the client picks some of them. On load
 * the control is filled, and its selection events keep the OK button enabled only while at least
 * one user is selected. OK sets the dialog result to OK and closes the form, and Cancel closes it
 * with Cancel through its DialogResult. The caller then reads UsersToAdd, which returns the
 * control's current selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Administration.Data;
using Raldatro.DrareTro.Administration.Users;

namespace Raldatro.DrareTro.Administration
{
  /// <summary>
  /// This class provides a WinForm that will search for and add users to a Users list.
  /// </summary>
    public class AddUsersDialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Button cmdCancel;
        internal System.Windows.Forms.Button cmdOK;
        internal FindUsersControl FindUsersControl1;

        public AddUsersDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public AddUsersDialog(Session cnn)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the Users the client has selected.
        /// </summary>
        public Users.Users UsersToAdd
        {
            get
            {
                // Reads the control's selection at the moment of the call, so it reflects whatever
                // was selected when the dialog closed.
                return this.FindUsersControl1.SelectedItems;
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

      #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.FindUsersControl1 = new Raldatro.DrareTro.Administration.Users.FindUsersControl();
            this.SuspendLayout();
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(368, 400);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(104, 24);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(480, 400);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(104, 24);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Cancel";
            // 
            // FindUsersControl1
            // 
            this.FindUsersControl1.Location = new System.Drawing.Point(0, 0);
            this.FindUsersControl1.Name = "FindUsersControl1";
            this.FindUsersControl1.Size = new System.Drawing.Size(616, 384);
            this.FindUsersControl1.TabIndex = 3;
            this.FindUsersControl1.SelectionStatusChanged += new Raldatro.DrareTro.Administration.Users.FindUsersControl.SelectionStatusChangedEventHandler(this.FindUsersControl1_SelectionStatusChanged);
            // 
            // AddUsersDialog
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(600, 438);
            this.Controls.Add(this.FindUsersControl1);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Name = "AddUsersDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.ManagedRosterUser_Load);
            this.ResumeLayout(false);

        }
      #endregion

        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult before Close lets ShowDialog return OK to the caller.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void ManagedRosterUser_Load(object sender, System.EventArgs e)
        {
            // Centering on the screen here overrides the CenterParent start position set in
            // InitializeComponent.
            this.CenterToScreen();
            FindUsersControl1.Fill();
        }

        private void FindUsersControl1_SelectionStatusChanged(object sender, SelectionStatusEventArgs e)
        {
            // Until the control first raises this event, OK keeps its default enabled state.
            if (FindUsersControl1.SelectedCount > 0)
                cmdOK.Enabled = true;
            else
                cmdOK.Enabled = false;
        }
    }
}
