using System;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Users;
using Raldatro.DrareTro.Administration.Client.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Displays the properties page for a user or collection of users.
    /// </summary>
    public partial class UserPropertyPage : PropertyControl
    {
        #region Members

        private UserFactory _userFactory = null;

        /// <summary>
        /// Set in OnGetData and read in OnDataBind. It stays false when no factory is set.
        /// </summary>
        private bool _canChangePassword;

        #endregion

        #region Ctor / Dispose
        /// <summary>
        /// Default ctor.
        /// </summary>
        public UserPropertyPage(Core.Session connection)
            : this( new UserFactory(connection) )
        {
        }

        public UserPropertyPage(UserFactory userFactory)
            : this( userFactory, null )
        {
        }

        public UserPropertyPage( Core.Session connection, User user )
            : this( new UserFactory(connection), user )
        {
        }

        public UserPropertyPage(UserFactory userFactory, User user)
            : base (PropertyTypes.User)
        {
            _userFactory = userFactory;
            this.DataSource = user;

            InitializeComponent();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="UserFactory" /> property.
        /// </summary>
        public UserFactory UserFactory
        {
            get { return _userFactory; }
            set { _userFactory = value; }
        }

        /// <summary>
        /// Gets the <see cref="User" /> property.
        /// </summary>
        public User User
        {
            get { return (User)this.DataSource; }
        }

        #endregion

        #region Methods

        #region Overrides

        protected override void OnGetData( EventArgs e )
        {
            base.OnGetData( e );

            if ( _userFactory != null )
            {
                _canChangePassword = _userFactory.CanChangePassword;
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.DataBind" /> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind( e );

            // Update the UI...
            if (this.User != null)
            {
                // For an existing user the name is shown as fixed text, and only the edit panel
                // with the reset button is offered.
                UserNameTextBox.ReadOnly = true;
                UserNameTextBox.BorderStyle = BorderStyle.None;
                SetPasswordButton.Enabled = _canChangePassword;

                NewPanel.Visible = false;
                EditPanel.Visible = true;

                UserNameTextBox.Text = this.User.JabberID.UserName;
                FullNameTextBox.Text = this.User.FriendlyName;
            }
            else
            {
                NewPanel.Visible = true;
                EditPanel.Visible = false;
            }
        }

        /// <summary>
        /// Gets a flag indicating whether all the <see cref="PropertyControl" />s data is valid. 
        /// False will be returned when data is invalid and can be termination.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                bool valid = base.IsValid;

                // Errors from an earlier check are cleared first, so only the current problems are
                // flagged.
                UserErrorProvider.Clear();

                // An existing user skips these checks and only the base result applies.
                if (this.User == null)  // a new user is being created...
                {
                    if (string.IsNullOrEmpty(UserNameTextBox.Text))
                    {
                        valid = false;

                        UserErrorProvider.SetError( UserNameTextBox, "User Name must not be empty." );
                    }
                    else
                    {
                        try
                        {
                            // The JabberID is built only to see whether its constructor throws.
                            // The object is discarded, and any exception counts as an invalid name
                            // format.
                            new Base.JabberID( UserNameTextBox.Text, "testServer", string.Empty);
                        }
                        catch (Exception)
                        {
                            valid = false;

                            UserNameTextBox.SelectAll();

                            UserErrorProvider.SetError( UserNameTextBox, "User Name is an invalid format." );
                        }
                    }

                    // The name and password checks are independent, so both can be flagged at
                    // once. The confirmation is compared only when a password is present, with an
                    // exact, case-sensitive match.
                    if (string.IsNullOrEmpty(PasswordTextBox.Text))
                    {
                        valid = false;

                        UserErrorProvider.SetError(PasswordTextBox, "Password must not be empty.");
                    }
                    else if (PasswordTextBox.Text.Equals(ConfirmTextBox.Text) == false)
                    {
                        valid = false;

                        ConfirmTextBox.SelectAll();

                        UserErrorProvider.SetError( ConfirmTextBox, "Passwords to not match." );
                    }
                }

                return valid;
            }
        }

        /// <summary>
        /// Raises the Apply event. Applies changes made by users and returns if the changes should be discarded or not.
        /// </summary>
        public override void OnApply()
        {
            try
            {
                // A user is created when the page has none yet, or when the factory no longer
                // finds the shown user and a password has been entered. Otherwise Apply changes nothing.
                if ( User == null || ( UserFactory.GetUser( User.JabberID ) == null && !string.IsNullOrEmpty( PasswordTextBox.Text ) ) )
                {
                    this.DataSource = this.UserFactory.CreateUser(UserNameTextBox.Text, PasswordTextBox.Text);
                }
            }
            catch (Base.ConflictPacketException cpe)
            {
                // Failures are reported to the user and not rethrown, so DataSource keeps its
                // previous value.
                MessageHandler.ShowError(string.Format("Unable to create user: '{0}' for reason '{1}'", UserNameTextBox.Text, cpe.Message), cpe);
            }
            catch (Exception e)
            {
                MessageHandler.ShowError(string.Format("Unable to create user: '{0}' for reason '{1}'", UserNameTextBox.Text, e.Message), e);
            }
        }

        #region Event Handlers

        private void SetPasswordButton_Click(object sender, EventArgs e)
        {
            // The dialog is disposed on exit, whether or not OK was chosen.
            using (ResetPassword form = new ResetPassword())
            { 
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // User is non-null here because the button sits on the edit panel, which is
                    // shown only for an existing user.
                    string user = User.JabberID.UserName;

                    Core.IQ.Register.RegisterChangePasswordRequest changePasswordRequest = new Core.IQ.Register.RegisterChangePasswordRequest();

                    changePasswordRequest.Username = user;
                    changePasswordRequest.Password = form.Password;

                    // Send this packet directly as we do not want to intercept the register IQ packet.
                    try
                    {
                        _userFactory.XMPPConnection.Send(changePasswordRequest);
                    }
                    catch (Exception ex)
                    {
                        MessageHandler.ShowError("Unable to set the user's password", ex);
                    }
                }
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
