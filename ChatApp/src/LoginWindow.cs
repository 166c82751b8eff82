/*
 * Runs the sign-in form of a chat client. LoginButton_Click checks the input and the client
 * version on the UI thread, then starts a worker thread running DoLogin with a "user;password"
 * string. DoLogin hashes the password and gets a numeric id from a local cache or from a web
 * service. It then logs into the chat server through AppController and sends every UI change back
 * with BeginInvoke or Invoke. The UI thread, the worker and two timers share the fields
 * cancelLogin, supressErrorMessages, automaticReconnect and m_loginSuccess. When AppController
 * raises OnAutoReconnect, timerReconnect counts down and then retries the login with error dialogs
 * suppressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using log4net;
using ChatApp.DLL;
using ChatApp.Handlers;
using ComponentFactory.Krypton.Toolkit;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using ChatApp.Controllers;
using ChatApp.Model;
using ChatApp.Properties;
using ChatApp.Utils;

namespace ChatApp
{
	public class LoginWindow : KryptonForm
	{
		/// <summary>
		/// Worker for the current attempt; each Login click creates and starts a new thread and
		/// overwrites this reference.
		/// </summary>
		private Thread loginThread;

		/// <summary>
		/// Set on the UI thread when the button reads "Cancel". The worker reads it to skip error
		/// dialogs and to undo a finished login, then sets it back to false.
		/// </summary>
		private bool cancelLogin;

		/// <summary>
		/// While true, PopErrors shows no dialog. The reconnect timer sets it before a retry, and
		/// DoLogin clears it at the end of every attempt.
		/// </summary>
		private bool supressErrorMessages;

		/// <summary>
		/// Only timerReconnect_Tick sets this to true. From then on, each PopErrors call restarts
		/// timerReconnect, so a failed automatic retry schedules another one.
		/// </summary>
		private bool automaticReconnect;

		private bool m_autoLogin = false;

		/// <summary>
		/// Written by the worker thread. It stays false after a cancelled attempt, even if the
		/// server accepted the login.
		/// </summary>
		private bool m_loginSuccess = false;

		private IContainer components = null;

		private ToolStripSeparator toolStripSeparator2;

		private ToolStripSeparator toolStripSeparator3;

		private LinkLabel linkLabel1;

		private ToolStripMenuItem tsBtnAbout;

		private ShapedPanel shapedPanel1;

		private TextBox PasswordTextBox;

		private ShapedPanel pnlSearch;

		private TextBox UserNameTextBox;

		public ImageList StatusImageList;

		private ToolStripMenuItem tsBtnTerms;

		private CheckBox checkBoxRemember;

		private ToolStripMenuItem tsBtnPreferences;

		private Panel panel1;

		private Label WaitLabel;

		private LinkLabel lnkSignUp;

		private ToolStripSeparator toolStripSeparator1;

		private Label lblSignUp;

		private Button LoginButton;

		internal Label label1;

		private ContextMenuStrip mnuLogin;

		private ToolStripMenuItem tsBtnContactUs;

		private KryptonLinkLabel lblStatus;

		private ContextMenuStrip statusContextMenuStrip;

		private ToolStripMenuItem tsBtnOnline;

		private ToolStripMenuItem tsBtnAway;

		private ToolStripMenuItem tsBtnBusy;

		private ToolStripMenuItem tsBtnOffice;

		private Label lblWelcome;

		private PictureBox pictureBox2;

		private System.Windows.Forms.Timer timerAutoLogin;

		private PictureBox picHelp;

		private PictureBox lblDownArrow;

		private LinkLabel linkLabel2;

		private Panel panel2;

		private System.Windows.Forms.Timer timerReconnect;

		private PictureBox pbLoading;

		private Panel pnlLogin;

		private Panel pnlLoading;

		private Button btnCancel;

		/// <summary>
		/// Read only in LoginWindow_Load, where it arms timerAutoLogin unless this is the first
		/// run.
		/// </summary>
		public bool AutoLogin
		{
			get { return m_autoLogin; }
			set { m_autoLogin = value; }
		}

		public bool LoginSuccessful
		{
			get { return m_loginSuccess; }
		}

		TKMessageBox tkMessageBox = new TKMessageBox();

		/// <summary>
		/// Seconds left before an automatic retry. timerReconnect ticks every 1000 ms and takes one
		/// second off per tick.
		/// </summary>
		int countDown = 60;

		private static readonly ILog log = LogManager.GetLogger(typeof(LoginWindow));

		public LoginWindow()
		{
			InitializeComponent();
			PasswordTextBox.UseSystemPasswordChar = true;
			// Each OnAutoReconnect from AppController starts the reconnect countdown on this form.
			AppController.Instance.OnAutoReconnect += Instance_OnAutoReconnect;
		}

		void Instance_OnAutoReconnect()
		{
			timerReconnect.Enabled = true;
			timerReconnect.Start();
		}

		private static MethodInvoker bi;

		/// <summary>
		/// Runs on the worker thread, so no UI change is made directly; each one is queued to the
		/// form. The sender is the "user;password" string built in LoginButton_Click.
		/// </summary>
		private void DoLogin(object sender)
		{
			try
			{
				log.Info("Worker thread started.");
				string userName = sender.ToString().Split(';')[0];
				// Splitting with a count of 2 keeps any ';' inside the password. For "ann;a;b" the
				// user is "ann" and pswd is "a;b".
				string pswd = sender.ToString().Split(new char[] { ';' }, 2)[1];

				UserCredentialsDLL userCredentialsDLL = new UserCredentialsDLL();
				string id = userCredentialsDLL.GetId(userName);

				// system may not have been logged in previously. Hence pull records from web service only if nothing is found in local cache.
				log.Info("Created canonical path.");
				string jid = string.Empty;
				// Regex.Unescape turns escape sequences back into characters. The result is
				// wrapped in fixed text, hashed with MD5 twice and lowercased, and this hash, not
				// the typed text, is what the chat server receives.
				string password = Cryptography.MD5(Cryptography.MD5("SALT_PREFIX_PLACEHOLDER" + Regex.Unescape(pswd)).ToLower() + "SALT_SUFFIX_PLACEHOLDER").ToLower();
				log.Info("Fetched User from local cache " + id);
				// A positive cached id skips the web service. A non-numeric id makes
				// Convert.ToInt32 throw into the outer catch, which only logs it.
				if (Convert.ToInt32(id) > 0)
				{
					jid = id + Controllers.Constants.SERVER_NAME;
				}
				else
				{
					// New login or new password. Verify password from Web Service.
					log.Info(userName);
					string credentials = userName + ";" + password;
					credentials = Cryptography.EncryptDES(credentials);
					log.Info("Server Name " + Settings.Default.Server);
					log.Info("Port " + Settings.Default.ServerWebPort);
					// The token is the current UTC time as day-month-year hours:minutes:seconds,
					// 3DES-encrypted and passed to GetMemberInfo.
					string utcTimestamp = DateTime.Now.ToUniversalTime().ToString("dd-MM-yyyy HH:mm:ss");
					string token = Cryptography.Encrypt3DESString(utcTimestamp);
					log.Info("Trying to pull login data.");

					try
					{
						log.Info("Getting User Info From Ralvirel");
						WebServiceController webServiceController = new WebServiceController();
						MemberInfo memberInfo = webServiceController.GetMemberInfo(userName, pswd, token);
						if (memberInfo != null)
						{
							// A negative member id becomes "0" followed by its absolute value: -42
							// gives "042", while 42 stays "42".
							string memberIdText = (memberInfo.member_id < 0) ? ("0" + (-1 * memberInfo.member_id).ToString()) : memberInfo.member_id.ToString();
							jid = memberIdText + Controllers.Constants.SERVER_NAME;
							string encryptedMemberId = Cryptography.EncryptDES(memberIdText);
							log.Info("saving user info in the database. " + memberIdText);
							// Stores the DES-encrypted member id against the user name in the
							// local credential store.
							userCredentialsDLL.AddUserCredentials(userName, encryptedMemberId);
						}
						else if (!cancelLogin)
						{
							// A null reply counts as wrong credentials. jid stays empty, so the
							// connect step below is skipped.
							this.BeginInvoke(new MethodInvoker(delegate()
							{
								this.PopErrors("Incorrect username or password.", "Information", MessageBoxButtons.OK);
								this.WaitLabel.Text = "Incorrect username or password.";
								this.EnableLoadingPanel(false);
								this.EnableControls(true);
							}));
						}
					}
					catch (Exception innerException)
					{
						// A failed web call also leaves jid empty. The UI is restored only if the
						// user has not cancelled.
						if (!cancelLogin)
						{
							this.BeginInvoke(new MethodInvoker(delegate()
							{
								this.PopErrors("Unable to login, please check your TordaVel network settings.", "Information", MessageBoxButtons.OK);
								this.WaitLabel.Text = "Network problem. Please check your network.";
								this.EnableLoadingPanel(false);
								this.EnableControls(true);
							}));
						}
						log.Error("Exception: " + innerException.Message);
						log.Error("Exception: " + innerException.StackTrace);
						log.Error("Exception: " + innerException.InnerException);
					}
				}
				if (!string.IsNullOrEmpty(jid))
				{
					try
					{
						log.Info("Attempting to connect to chat server.");
						// The full address is jid, then "/", then the configured resource, and the
						// hashed password goes with it.
						m_loginSuccess = AppController.Instance.Login(jid + "/" + Settings.Default.Resource, password, Settings.Default.Server);
						if (m_loginSuccess && !cancelLogin)
						{
							AppController.Instance.Username = UserNameTextBox.Text;
							try
							{
								// If the password box holds a 3DES-encrypted value, the decrypted
								// and unescaped text is stored. If decrypting throws, the raw box
								// text is stored instead.
								AppController.Instance.Password = Regex.Unescape(Cryptography.Decrypt3DESString(PasswordTextBox.Text));
							}
							catch
							{
								AppController.Instance.Password = PasswordTextBox.Text;
							}

							this.BeginInvoke(new MethodInvoker(delegate()
							{
								// Closing the form on the UI thread is how a successful login ends
								// this window.
								this.Close();
							}));
						}
						else
						{
							this.BeginInvoke(new MethodInvoker(delegate()
							{
								this.WaitLabel.Text = string.Empty;
								this.EnableControls(true);
							}));
						}
					}
					catch (Exception ex)
					{
						if (!cancelLogin)
						{
							this.BeginInvoke(new MethodInvoker(delegate()
							{
								this.PopErrors("Unable to Login: " + ex.Message, "Information", MessageBoxButtons.OK);
								this.WaitLabel.Text = string.Empty;
								this.EnableLoadingPanel(false);
								this.EnableControls(true);
							}));
						}
						log.Error("Exception: " + ex.Message);
						log.Error("Exception: " + ex.StackTrace);
						log.Error("Exception: " + ex.InnerException);
					}
				}
				else
				{
					log.Info("Empty Jid. " + jid);
				}
				// A cancel that arrives after the server accepted the login is undone here. The
				// worker blocks on Invoke while Offline presence is sent and the session is reset,
				// then clears the success flag.
				if (cancelLogin)
				{
					cancelLogin = false;
					if (m_loginSuccess)
					{
						Invoke(new MethodInvoker(delegate()
						{
							AppController.Instance.SendCurrentPresence(LoginState.Offline);
							AppController.Instance.ResetSession();
						}));
					}
					m_loginSuccess = false;
				}
			}
			catch (Exception exception)
			{
				log.Error(exception.Message);
			}
			// Reached on every path, including the outer catch, so the next attempt shows its
			// errors again.
			supressErrorMessages = false;
		}

		/// <summary>
		/// The button text set here is what LoginButton_Click reads to choose between starting a
		/// login and cancelling one.
		/// </summary>
		private void EnableControls(bool bEnable)
		{
			this.UserNameTextBox.Enabled = bEnable;
			this.PasswordTextBox.Enabled = bEnable;
			this.checkBoxRemember.Enabled = bEnable;
			this.lblStatus.Enabled = bEnable;
			this.lblDownArrow.Enabled = bEnable;
			if (bEnable)
			{
				this.LoginButton.Text = "Login";
			}
			else
			{
				this.LoginButton.Text = "Cancel";
			}
		}

		/// <summary>
		/// The body runs through Invoke on the control's thread. If the handle is not yet created,
		/// nothing is checked and the method returns true. Empty text or a Tag of "Empty" fails.
		/// Only the first of user name or password is reported, but the JabberID check still runs
		/// after that and can show a second dialog.
		/// </summary>
		private bool IsInputValid()
		{
			bool IsError = false;
			MethodInvoker validateInput = new MethodInvoker(delegate()
			{
				UserNameTextBox.Text = UserNameTextBox.Text.Trim();
				PasswordTextBox.Text = PasswordTextBox.Text.Trim();
				if (string.IsNullOrEmpty(UserNameTextBox.Text) || (UserNameTextBox.Tag as string) == "Empty")
				{
					ShowError("User Name", UserNameTextBox);
					IsError = true;
				}
				else if (string.IsNullOrEmpty(PasswordTextBox.Text) || (PasswordTextBox.Tag as string) == "Empty")
				{
					ShowError("Password", PasswordTextBox);
					IsError = true;
				}

				try
				{
					new Raldatro.DrareTro.Base.JabberID(UserNameTextBox.Text, AppController.Resource);
				}
				catch
				{
					tkMessageBox.TKShowDialog("Please enter valid username", "Invalid Characters");
					IsError = true;
				}

				// The settings are written even when validation failed.
				Settings.Default.UserName = UserNameTextBox.Text;

				if (checkBoxRemember.Checked)
				{
					Settings.Default.Password = PasswordTextBox.Text;
				}

				SavePasswordSetting();
			});

			if (UserNameTextBox.IsHandleCreated)
				UserNameTextBox.Invoke(validateInput);

			return !IsError;
		}

		/// <summary>
		/// Saves the password to disk in protected form and keeps the in-memory value unchanged.
		/// With Remember off, an empty string is saved. With Remember on, a value that decrypts
		/// without error is saved as it is; otherwise it is encrypted first. Plain "abc" makes
		/// decryption throw, so the encrypted "abc" is saved and memory holds "abc" again.
		/// </summary>
		private void SavePasswordSetting()
		{
			string password = Settings.Default.Password;
			if (!checkBoxRemember.Checked)
			{
				Settings.Default.Password = string.Empty;
			}
			else
			{
				try
				{
					Cryptography.Decrypt3DESString(password);
				}
				catch (Exception)
				{
					Settings.Default.Password = Cryptography.Encrypt3DESString(password);
				}
			}
			Settings.Default.Save();
			Settings.Default.Password = password;
		}

		private void ShowError(string ErrorContext, Control FocusControl)
		{
			tkMessageBox.TKShowDialog(string.Format("Please Enter a valid {0}", ErrorContext), "Information", MessageBoxButtons.OK);
			FocusControl.Focus();
		}

		/// <summary>
		/// The login and loading panels are kept mutually exclusive.
		/// </summary>
		public void EnableLoadingPanel(bool enable)
		{
			pnlLogin.Visible = !enable;
			pnlLoading.Visible = enable;
		}

		/// <summary>
		/// One button both starts and cancels, chosen by its text. Every failure before the worker
		/// starts returns through PopErrors with the controls re-enabled.
		/// </summary>
		private void LoginButton_Click(object sender, EventArgs e)
		{
			EnableLoadingPanel(true);
			log.Info("Login button clicked.");

			if (LoginButton.Text == "Login")
			{
				if (IsInputValid())
				{
					log.Info("Input validated.");
					EnableControls(false);
					// Lets the disabled controls and the loading panel repaint before the blocking
					// web calls that follow on the UI thread.
					Application.DoEvents();

					this.WaitLabel.Text = "Connecting...";

					this.WaitLabel.Visible = true;
					AppController.Instance.Username = this.UserNameTextBox.Text;
					AppController.Instance.Password = this.PasswordTextBox.Text;

					try
					{
						try
						{
							Utility.SetLocation();
						}
						catch (Exception)
						{
							PopErrors("Unable to connect, please check your internet connection or try again after few minutes.", "Information", MessageBoxButtons.OK);
							EnableControls(true);
							return;
						}

						WebServiceController webSvc = new WebServiceController();
						VersionInfo versionInfo = webSvc.GetVersionInfo();

						if (versionInfo != null)
						{
							AppController.Instance.LocalIP = versionInfo.PublicIP;

							// If the version is accepted but updateRequired is true,
							// StartUpdate(false) runs and login continues. If the version is not
							// accepted, the user must take StartUpdate(true), which ends this
							// attempt, or abort.
							if (Convert.ToBoolean(versionInfo.CorrectVersion) == true)
							{
								if (Convert.ToBoolean(versionInfo.updateRequired) == true)
								{
									UpdateManager updates = new UpdateManager();
									updates.StartUpdate(false);
								}
							}
							else
							{
								if (PopErrors("You are using an old version of TordaVel which is not supported. Click OK to update to the latest version.", "Tordavel Information", MessageBoxButtons.OKCancel) == DialogResult.OK)
								{
									EnableLoadingPanel(true);
									btnCancel.Visible = false;
									this.WaitLabel.Text = "Updating TordaVel, Please wait...";
									UpdateManager updates = new UpdateManager();
									updates.StartUpdate(true);
									return;
								}
								else
								{
									EnableControls(true);
									return;
								}
							}
						}
						else if (versionInfo == null)
						{
							PopErrors("Unable to connect to the internet.", "Tordavel Information", MessageBoxButtons.OK);
							EnableControls(true);
							return;
						}
					}
					catch (Exception ex)
					{
						log.Error(ex.Message);
						log.Error(ex.StackTrace);
						PopErrors("Unable to connect. please check your proxy settings or contact your network administrator", "Information", MessageBoxButtons.OK);
						EnableControls(true);
						return;
					}

					string encryptedPassword = string.Empty;

					// If the saved setting decrypts, the box gets the plain text before it is
					// handed to the worker. Otherwise the typed text is used.
					if (!string.IsNullOrEmpty(Settings.Default.Password))
					{
						try
						{
							PasswordTextBox.Text = Cryptography.Decrypt3DESString(Settings.Default.Password);
						}
						catch (Exception)
						{ }
					}

					loginThread = new Thread(new ParameterizedThreadStart(DoLogin));
					loginThread.Start(UserNameTextBox.Text + ";" + PasswordTextBox.Text);

					// The box text is encrypted into the setting. Because it then decrypts
					// cleanly, SavePasswordSetting saves it unchanged, or saves an empty string
					// when Remember is off.
					encryptedPassword = Cryptography.Encrypt3DESString(PasswordTextBox.Text);

					Settings.Default.Password = encryptedPassword;
					SavePasswordSetting();

					log.Info("Starting worker thread for login.");
				}
				else
					EnableLoadingPanel(false);
			}
			else
			{
				WaitLabel.Text = "Cancelling.";
				// Only raises the flag. The worker notices it after its current network call
				// returns.
				cancelLogin = true;
			}
		}

		private void LoginCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
			Application.Exit();
		}

		private void TrayIcon_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			MainWindow mainWindow = AppController.Instance.MainWindow;
			mainWindow.Show();
		}

		private void lblStatus_LinkClicked(object sender, EventArgs e)
		{
			Point point = new Point(0, this.lblStatus.Size.Height);
			statusContextMenuStrip.Show(this.lblStatus, point);
		}
		private void statusContextMenuStrip_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
			// The Tag holds the LoginState set in InitializeComponent. The image index is the
			// state's integer value, and the list is keyed Online, Away, Busy, Offline at 0 to 3.
			LoginState state = (LoginState)toolStripMenuItem.Tag;
			AppController.Instance.DefaultLoginStatus = state;
			lblStatus.Values.Image = StatusImageList.Images[(int)state];
			lblStatus.Values.Text = state.ToString();
		}

		/// <summary>
		/// On first run, this adds a current-user Run registry entry so the program starts at
		/// logon. The welcome dialog must return Yes or the application exits. The stored
		/// credentials then go straight into a login. Later runs only put the placeholder text into
		/// empty boxes.
		/// </summary>
		private void LoginWindow_Load(object sender, EventArgs e)
		{
			if (Settings.Default.FirstRun)
			{
				RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
				registryKey.SetValue("TordaVelStartUp", Application.ExecutablePath);
				registryKey.Close();
				WelcomeScreen welcomeScreen = new WelcomeScreen();
				DialogResult dialogResult = welcomeScreen.ShowDialog();
				if (dialogResult != DialogResult.Yes)
				{
					AppController.Instance.ExitApplication();
					return;
				}

				Finish reg = new Finish();
				reg.ShowDialog();
				this.Show();
			}

			//Getting DPI of the system. if it's other than 96 dpi, then show the message.
			Graphics gfx = CreateGraphics();
			// 96 DPI is the Windows 100% scaling setting.
			if (gfx.DpiX != 96)		//96 DPI resolution
			{
				tkMessageBox.TKShowDialog("Your current screen resolution is not recommended for TordaVel. Please change your screen resolution to 96 DPI for better performance", "Information");
			}

			if (AutoLogin && !Settings.Default.FirstRun)
			{
				// timerAutoLogin ticks after 1000 ms and switches itself off on its first tick.
				timerAutoLogin.Enabled = true;
			}

			if (Settings.Default.FirstRun)
			{
				UserNameTextBox.Text = AppController.Instance.Username;
				PasswordTextBox.Text = AppController.Instance.Password;
				LoginButton_Click(null, EventArgs.Empty);
			}
			else
			{
				UserNameTextBox_Leave(null, EventArgs.Empty);
				PasswordTextBox_Leave(null, EventArgs.Empty);
			}

			// Makes the whole link text open the configured sign-up address.
			lnkSignUp.Links.Add(0, lnkSignUp.Text.Length, Settings.Default.SignupLink);
		}

		private void lnkSignUp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Process.Start(e.Link.LinkData.ToString());
			}
		}

		private void tsBtnPreferences_Click(object sender, EventArgs e)
		{
			preference preference = new preference();
			preference.ShowDialog();
		}

		private void btnDefaultMenu_Click(object sender, EventArgs e)
		{
			Control control = sender as Control;
			if (control == null)
			{
				return;
			}
			System.Drawing.Point location = new Point(control.Bounds.X - 279, control.Size.Height);
			mnuLogin.PointToScreen(location);
			mnuLogin.Show(this.picHelp, location);
		}

		/// <summary>
		/// A Tag of "" marks real input. Any other Tag, including null before any Leave has run,
		/// clears the box on focus.
		/// </summary>
		private void UserNameTextBox_Enter(object sender, EventArgs e)
		{
			if ((UserNameTextBox.Tag as string) != "")
			{
				UserNameTextBox.Font = new Font("Arial", 9f, FontStyle.Regular);
				UserNameTextBox.ForeColor = System.Drawing.Color.Black;
				UserNameTextBox.Text = "";
				UserNameTextBox.Tag = "";
			}
		}

		/// <summary>
		/// An empty box shows gray italic hint text with Tag "Empty", which the validation,
		/// auto-login and reconnect checks treat as blank.
		/// </summary>
		private void UserNameTextBox_Leave(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(UserNameTextBox.Text))
			{
				UserNameTextBox.Font = new Font("Arial", 9f, FontStyle.Italic);
				UserNameTextBox.ForeColor = System.Drawing.Color.Gray;
				UserNameTextBox.Tag = "Empty";
				UserNameTextBox.Text = "Username/Email";
			}
		}

		private void PasswordTextBox_Enter(object sender, EventArgs e)
		{
			if ((PasswordTextBox.Tag as string) != "")
			{
				PasswordTextBox.UseSystemPasswordChar = true;
				PasswordTextBox.Font = new Font("Arial", 9f, FontStyle.Regular);
				PasswordTextBox.ForeColor = System.Drawing.Color.Black;
				PasswordTextBox.Text = "";
				PasswordTextBox.Tag = "";
			}
		}
		private void PasswordTextBox_Leave(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(PasswordTextBox.Text))
			{
				PasswordTextBox.Font = new Font("Arial", 9f, FontStyle.Italic);
				PasswordTextBox.ForeColor = System.Drawing.Color.Gray;
				PasswordTextBox.Tag = "Empty";
				// Masking is turned off so the hint word is readable. PasswordTextBox_Enter turns
				// it back on.
				PasswordTextBox.UseSystemPasswordChar = false;
				PasswordTextBox.Text = "Password";
			}
		}

		private void tsBtnAbout_Click(object sender, EventArgs e)
		{
			About about = new About();
			about.ShowDialog();
		}

		private void timerAutoLogin_Tick(object sender, EventArgs e)
		{
			timerAutoLogin.Enabled = false;
			// Auto-login goes ahead only if the setting is on and both boxes hold real text rather
			// than hints.
			if (Settings.Default.IsAutomaticLogin && !string.IsNullOrEmpty(UserNameTextBox.Text) && (UserNameTextBox.Tag as string) != "Empty" && !string.IsNullOrEmpty(PasswordTextBox.Text) && (PasswordTextBox.Tag as string) != "Empty")
			{
				LoginButton_Click(null, EventArgs.Empty);
			}
		}

		private void tsBtnTerms_Click(object sender, EventArgs e)
		{
			Process.Start(Application.StartupPath + "\\EULA.rtf");
		}

		private void tsBtnContactUs_Click(object sender, EventArgs e)
		{
			Process.Start("http://support.ralvirel.com/");
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				tsBtnTerms_Click(null, EventArgs.Empty);
			}
		}

		private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Process.Start("http://www.ralvirel.com/index.html?action=login_lostpassword");
			}
		}

		/// <summary>
		/// Returns None while errors are suppressed, so a caller testing for OK takes its other
		/// branch. For example, the old-version prompt then re-enables the controls instead of
		/// updating.
		/// </summary>
		private DialogResult PopErrors(string errMessage, string errCaption, MessageBoxButtons mb)
		{
			DialogResult dialogResult = DialogResult.None;

			if (!supressErrorMessages)
			{
				dialogResult = tkMessageBox.TKShowDialog(errMessage, errCaption, mb);
				WaitLabel.Text = "Unable to connect, please try again.";
				EnableLoadingPanel(false);
			}

			if (automaticReconnect)
			{
				timerReconnect.Start();
			}

			return dialogResult;
		}

		/// <summary>
		/// Starting from 60, ticks 1 to 60 count down to "Connecting in 0 second(s)." On tick 61
		/// the timer stops, resets to 60 and retries, if both boxes hold real text.
		/// </summary>
		private void timerReconnect_Tick(object sender, EventArgs e)
		{
			if (countDown > 0)
			{
				countDown--;
				this.WaitLabel.Text = "Connecting in " + countDown.ToString() + " second(s).";
				EnableLoadingPanel(true);
			}
			else
			{
				timerReconnect.Stop();
				countDown = 60;

				if (!string.IsNullOrEmpty(UserNameTextBox.Text) && (UserNameTextBox.Tag as string) != "Empty" && !string.IsNullOrEmpty(PasswordTextBox.Text) && (PasswordTextBox.Tag as string) != "Empty")
				{
					// Suppressing dialogs and marking the retry as automatic means any failure
					// restarts the countdown through PopErrors.
					supressErrorMessages = true;
					automaticReconnect = true;
					LoginButton_Click(null, new EventArgs());
				}
			}
		}

		private void checkBoxRemember_CheckedChanged(object sender, EventArgs e)
		{

		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Hides the loading panel and cancels through AppController; unlike the Cancel text on
			// LoginButton, this does not set cancelLogin.
			EnableLoadingPanel(false);
			AppController.Instance.CancelLogin();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout from resources. The user name and password boxes are data-bound to the
		/// UserName and Password settings, and the checkbox to RememberPassword, all updating on
		/// property change, so writing those settings and editing those controls affect each other.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginWindow));
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsBtnAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.StatusImageList = new System.Windows.Forms.ImageList(this.components);
			this.tsBtnPreferences = new System.Windows.Forms.ToolStripMenuItem();
			this.WaitLabel = new System.Windows.Forms.Label();
			this.lnkSignUp = new System.Windows.Forms.LinkLabel();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.lblSignUp = new System.Windows.Forms.Label();
			this.LoginButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.mnuLogin = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsBtnContactUs = new System.Windows.Forms.ToolStripMenuItem();
			this.tsBtnTerms = new System.Windows.Forms.ToolStripMenuItem();
			this.lblStatus = new ComponentFactory.Krypton.Toolkit.KryptonLinkLabel();
			this.statusContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsBtnOnline = new System.Windows.Forms.ToolStripMenuItem();
			this.tsBtnAway = new System.Windows.Forms.ToolStripMenuItem();
			this.tsBtnBusy = new System.Windows.Forms.ToolStripMenuItem();
			this.tsBtnOffice = new System.Windows.Forms.ToolStripMenuItem();
			this.lblWelcome = new System.Windows.Forms.Label();
			this.timerAutoLogin = new System.Windows.Forms.Timer(this.components);
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.checkBoxRemember = new System.Windows.Forms.CheckBox();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lblDownArrow = new System.Windows.Forms.PictureBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.timerReconnect = new System.Windows.Forms.Timer(this.components);
			this.pbLoading = new System.Windows.Forms.PictureBox();
			this.pnlLogin = new System.Windows.Forms.Panel();
			this.pnlSearch = new ChatApp.Utils.ShapedPanel();
			this.UserNameTextBox = new System.Windows.Forms.TextBox();
			this.shapedPanel1 = new ChatApp.Utils.ShapedPanel();
			this.PasswordTextBox = new System.Windows.Forms.TextBox();
			this.pnlLoading = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.mnuLogin.SuspendLayout();
			this.statusContextMenuStrip.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lblDownArrow)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbLoading)).BeginInit();
			this.pnlLogin.SuspendLayout();
			this.pnlSearch.SuspendLayout();
			this.shapedPanel1.SuspendLayout();
			this.pnlLoading.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// tsBtnAbout
			// 
			this.tsBtnAbout.Name = "tsBtnAbout";
			resources.ApplyResources(this.tsBtnAbout, "tsBtnAbout");
			this.tsBtnAbout.Click += new System.EventHandler(this.tsBtnAbout_Click);
			// 
			// StatusImageList
			// 
			this.StatusImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StatusImageList.ImageStream")));
			this.StatusImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.StatusImageList.Images.SetKeyName(0, "Online");
			this.StatusImageList.Images.SetKeyName(1, "Away");
			this.StatusImageList.Images.SetKeyName(2, "Busy");
			this.StatusImageList.Images.SetKeyName(3, "Offline");
			// 
			// tsBtnPreferences
			// 
			this.tsBtnPreferences.Name = "tsBtnPreferences";
			resources.ApplyResources(this.tsBtnPreferences, "tsBtnPreferences");
			this.tsBtnPreferences.Click += new System.EventHandler(this.tsBtnPreferences_Click);
			// 
			// WaitLabel
			// 
			resources.ApplyResources(this.WaitLabel, "WaitLabel");
			this.WaitLabel.BackColor = System.Drawing.Color.Transparent;
			this.WaitLabel.ForeColor = System.Drawing.Color.White;
			this.WaitLabel.Name = "WaitLabel";
			// 
			// lnkSignUp
			// 
			resources.ApplyResources(this.lnkSignUp, "lnkSignUp");
			this.lnkSignUp.BackColor = System.Drawing.Color.Transparent;
			this.lnkSignUp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(88)))), ((int)(((byte)(130)))));
			this.lnkSignUp.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(88)))), ((int)(((byte)(130)))));
			this.lnkSignUp.Name = "lnkSignUp";
			this.lnkSignUp.TabStop = true;
			this.lnkSignUp.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.lnkSignUp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSignUp_LinkClicked);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// lblSignUp
			// 
			resources.ApplyResources(this.lblSignUp, "lblSignUp");
			this.lblSignUp.BackColor = System.Drawing.Color.Transparent;
			this.lblSignUp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(88)))), ((int)(((byte)(130)))));
			this.lblSignUp.Name = "lblSignUp";
			// 
			// LoginButton
			// 
			resources.ApplyResources(this.LoginButton, "LoginButton");
			this.LoginButton.Name = "LoginButton";
			this.LoginButton.Click += new System.EventHandler(this.LoginButton_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(88)))), ((int)(((byte)(130)))));
			this.label1.Name = "label1";
			// 
			// mnuLogin
			// 
			resources.ApplyResources(this.mnuLogin, "mnuLogin");
			this.mnuLogin.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnContactUs,
            this.toolStripSeparator1,
            this.tsBtnPreferences,
            this.toolStripSeparator3,
            this.tsBtnTerms,
            this.toolStripSeparator2,
            this.tsBtnAbout});
			this.mnuLogin.Name = "statusContextMenuStrip";
			// 
			// tsBtnContactUs
			// 
			this.tsBtnContactUs.Name = "tsBtnContactUs";
			resources.ApplyResources(this.tsBtnContactUs, "tsBtnContactUs");
			this.tsBtnContactUs.Tag = LoginState.Online;
			this.tsBtnContactUs.Click += new System.EventHandler(this.tsBtnContactUs_Click);
			// 
			// tsBtnTerms
			// 
			this.tsBtnTerms.Name = "tsBtnTerms";
			resources.ApplyResources(this.tsBtnTerms, "tsBtnTerms");
			this.tsBtnTerms.Tag = LoginState.Offline;
			this.tsBtnTerms.Click += new System.EventHandler(this.tsBtnTerms_Click);
			// 
			// lblStatus
			// 
			resources.ApplyResources(this.lblStatus, "lblStatus");
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Values.Image = ((System.Drawing.Image)(resources.GetObject("lblStatus.Values.Image")));
			this.lblStatus.Values.ImageTransparentColor = ((System.Drawing.Color)(resources.GetObject("lblStatus.Values.ImageTransparentColor")));
			this.lblStatus.Values.Text = resources.GetString("lblStatus.Values.Text");
			this.lblStatus.LinkClicked += new System.EventHandler(this.lblStatus_LinkClicked);
			// 
			// statusContextMenuStrip
			// 
			resources.ApplyResources(this.statusContextMenuStrip, "statusContextMenuStrip");
			this.statusContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnOnline,
            this.tsBtnAway,
            this.tsBtnBusy,
            this.tsBtnOffice});
			this.statusContextMenuStrip.Name = "statusContextMenuStrip";
			// 
			// tsBtnOnline
			// 
			resources.ApplyResources(this.tsBtnOnline, "tsBtnOnline");
			this.tsBtnOnline.Name = "tsBtnOnline";
			this.tsBtnOnline.Tag = LoginState.Online;
			this.tsBtnOnline.Click += new System.EventHandler(this.statusContextMenuStrip_Click);
			// 
			// tsBtnAway
			// 
			resources.ApplyResources(this.tsBtnAway, "tsBtnAway");
			this.tsBtnAway.Name = "tsBtnAway";
			this.tsBtnAway.Tag = LoginState.Away;
			this.tsBtnAway.Click += new System.EventHandler(this.statusContextMenuStrip_Click);
			// 
			// tsBtnBusy
			// 
			resources.ApplyResources(this.tsBtnBusy, "tsBtnBusy");
			this.tsBtnBusy.Name = "tsBtnBusy";
			this.tsBtnBusy.Tag = LoginState.Busy;
			this.tsBtnBusy.Click += new System.EventHandler(this.statusContextMenuStrip_Click);
			// 
			// tsBtnOffice
			// 
			resources.ApplyResources(this.tsBtnOffice, "tsBtnOffice");
			this.tsBtnOffice.Name = "tsBtnOffice";
			this.tsBtnOffice.Tag = LoginState.Offline;
			this.tsBtnOffice.Click += new System.EventHandler(this.statusContextMenuStrip_Click);
			// 
			// lblWelcome
			// 
			resources.ApplyResources(this.lblWelcome, "lblWelcome");
			this.lblWelcome.AutoEllipsis = true;
			this.lblWelcome.BackColor = System.Drawing.Color.Transparent;
			this.lblWelcome.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(88)))), ((int)(((byte)(130)))));
			this.lblWelcome.MinimumSize = new System.Drawing.Size(250, 24);
			this.lblWelcome.Name = "lblWelcome";
			// 
			// timerAutoLogin
			// 
			this.timerAutoLogin.Interval = 1000;
			this.timerAutoLogin.Tick += new System.EventHandler(this.timerAutoLogin_Tick);
			// 
			// linkLabel2
			// 
			resources.ApplyResources(this.linkLabel2, "linkLabel2");
			this.linkLabel2.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(88)))), ((int)(((byte)(130)))));
			this.linkLabel2.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(88)))), ((int)(((byte)(130)))));
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.TabStop = true;
			this.linkLabel2.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
			// 
			// checkBoxRemember
			// 
			resources.ApplyResources(this.checkBoxRemember, "checkBoxRemember");
			this.checkBoxRemember.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxRemember.Checked = global::ChatApp.Properties.Settings.Default.RememberPassword;
			this.checkBoxRemember.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRemember.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::ChatApp.Properties.Settings.Default, "RememberPassword", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.checkBoxRemember.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(88)))), ((int)(((byte)(130)))));
			this.checkBoxRemember.Name = "checkBoxRemember";
			this.checkBoxRemember.UseVisualStyleBackColor = false;
			this.checkBoxRemember.CheckedChanged += new System.EventHandler(this.checkBoxRemember_CheckedChanged);
			// 
			// linkLabel1
			// 
			resources.ApplyResources(this.linkLabel1, "linkLabel1");
			this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel1.ForeColor = System.Drawing.Color.White;
			this.linkLabel1.LinkColor = System.Drawing.Color.White;
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.TabStop = true;
			this.linkLabel1.VisitedLinkColor = System.Drawing.Color.Black;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BackgroundImage = global::ChatApp.Properties.Resources.bg1;
			this.panel1.Controls.Add(this.picHelp);
			this.panel1.Name = "panel1";
			// 
			// picHelp
			// 
			resources.ApplyResources(this.picHelp, "picHelp");
			this.picHelp.BackColor = System.Drawing.Color.Transparent;
			this.picHelp.Image = global::ChatApp.Properties.Resources.help;
			this.picHelp.Name = "picHelp";
			this.picHelp.TabStop = false;
			this.picHelp.Click += new System.EventHandler(this.btnDefaultMenu_Click);
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// lblDownArrow
			// 
			resources.ApplyResources(this.lblDownArrow, "lblDownArrow");
			this.lblDownArrow.Image = global::ChatApp.Properties.Resources.down_arrow12;
			this.lblDownArrow.Name = "lblDownArrow";
			this.lblDownArrow.TabStop = false;
			this.lblDownArrow.Click += new System.EventHandler(this.lblStatus_LinkClicked);
			// 
			// panel2
			// 
			this.panel2.BackgroundImage = global::ChatApp.Properties.Resources.background_bottom;
			this.panel2.Controls.Add(this.linkLabel1);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// timerReconnect
			// 
			this.timerReconnect.Interval = 1000;
			this.timerReconnect.Tick += new System.EventHandler(this.timerReconnect_Tick);
			// 
			// pbLoading
			// 
			resources.ApplyResources(this.pbLoading, "pbLoading");
			this.pbLoading.Name = "pbLoading";
			this.pbLoading.TabStop = false;
			// 
			// pnlLogin
			// 
			this.pnlLogin.Controls.Add(this.LoginButton);
			this.pnlLogin.Controls.Add(this.lnkSignUp);
			this.pnlLogin.Controls.Add(this.label1);
			this.pnlLogin.Controls.Add(this.lblSignUp);
			this.pnlLogin.Controls.Add(this.linkLabel2);
			this.pnlLogin.Controls.Add(this.checkBoxRemember);
			this.pnlLogin.Controls.Add(this.lblWelcome);
			this.pnlLogin.Controls.Add(this.pnlSearch);
			this.pnlLogin.Controls.Add(this.lblStatus);
			this.pnlLogin.Controls.Add(this.lblDownArrow);
			this.pnlLogin.Controls.Add(this.shapedPanel1);
			resources.ApplyResources(this.pnlLogin, "pnlLogin");
			this.pnlLogin.Name = "pnlLogin";
			// 
			// pnlSearch
			// 
			resources.ApplyResources(this.pnlSearch, "pnlSearch");
			this.pnlSearch.BackColor = System.Drawing.Color.White;
			this.pnlSearch.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
			this.pnlSearch.Controls.Add(this.UserNameTextBox);
			this.pnlSearch.Edge = 2;
			this.pnlSearch.Name = "pnlSearch";
			// 
			// UserNameTextBox
			// 
			this.UserNameTextBox.BackColor = System.Drawing.Color.White;
			this.UserNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.UserNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ChatApp.Properties.Settings.Default, "UserName", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			resources.ApplyResources(this.UserNameTextBox, "UserNameTextBox");
			this.UserNameTextBox.ForeColor = System.Drawing.Color.Black;
			this.UserNameTextBox.Name = "UserNameTextBox";
			this.UserNameTextBox.Text = global::ChatApp.Properties.Settings.Default.UserName;
			this.UserNameTextBox.Leave += new System.EventHandler(this.UserNameTextBox_Leave);
			this.UserNameTextBox.Enter += new System.EventHandler(this.UserNameTextBox_Enter);
			// 
			// shapedPanel1
			// 
			resources.ApplyResources(this.shapedPanel1, "shapedPanel1");
			this.shapedPanel1.BackColor = System.Drawing.Color.White;
			this.shapedPanel1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
			this.shapedPanel1.Controls.Add(this.PasswordTextBox);
			this.shapedPanel1.Edge = 2;
			this.shapedPanel1.Name = "shapedPanel1";
			// 
			// PasswordTextBox
			// 
			this.PasswordTextBox.BackColor = System.Drawing.Color.White;
			this.PasswordTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.PasswordTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ChatApp.Properties.Settings.Default, "Password", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			resources.ApplyResources(this.PasswordTextBox, "PasswordTextBox");
			this.PasswordTextBox.ForeColor = System.Drawing.Color.Black;
			this.PasswordTextBox.Name = "PasswordTextBox";
			this.PasswordTextBox.Text = global::ChatApp.Properties.Settings.Default.Password;
			this.PasswordTextBox.Leave += new System.EventHandler(this.PasswordTextBox_Leave);
			this.PasswordTextBox.Enter += new System.EventHandler(this.PasswordTextBox_Enter);
			// 
			// pnlLoading
			// 
			this.pnlLoading.Controls.Add(this.btnCancel);
			this.pnlLoading.Controls.Add(this.WaitLabel);
			this.pnlLoading.Controls.Add(this.pbLoading);
			resources.ApplyResources(this.pnlLoading, "pnlLoading");
			this.pnlLoading.Name = "pnlLoading";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// LoginWindow
			// 
			this.AcceptButton = this.LoginButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(212)))), ((int)(((byte)(247)))));
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.pnlLoading);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pnlLogin);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.Name = "LoginWindow";
			this.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Office2007Black;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Tag = "parent";
			this.Load += new System.EventHandler(this.LoginWindow_Load);
			this.mnuLogin.ResumeLayout(false);
			this.statusContextMenuStrip.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lblDownArrow)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbLoading)).EndInit();
			this.pnlLogin.ResumeLayout(false);
			this.pnlLogin.PerformLayout();
			this.pnlSearch.ResumeLayout(false);
			this.pnlSearch.PerformLayout();
			this.shapedPanel1.ResumeLayout(false);
			this.shapedPanel1.PerformLayout();
			this.pnlLoading.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
