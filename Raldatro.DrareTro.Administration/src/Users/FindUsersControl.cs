/*
 * Lets the user pick users: a combo box lists domains, a list view shows the users available to
 * pick, and a text box takes names separated by semicolons. A caller first runs Fill(domains,
 * selectedDomain, session), which sets the session and with it the user factory, binds the
 * domains, and resets the list, the text box and both user collections. Fill() then loads the
 * first page of users through that factory. Typed names are matched against the loaded users by
 * user name and added to the selected users, with no JID added twice. The text box shows a prompt
 * until it gets focus.
 */
namespace Raldatro.DrareTro.Administration.Users
{
	#region Using directives
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using Raldatro.DrareTro.Administration;
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core.Extensions.Data.Forms;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Administration.Roles;
	#endregion

	/// <summary>
	/// Lets the user pick users from a domain.
	/// </summary>
	public class FindUsersControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The domain strings, also used as the combo box's data source.
		/// </summary>
		private string[]	_searchDomains;
		private string		_currentDomain;

		private Session		_session;
		/// <summary>
		/// Users chosen so far; Fill(domains, selectedDomain, session) sets this to null, and
		/// SelectedCount reports null as zero.
		/// </summary>
		private Users		_selectedItems;
		private UserFactory _factory;
		private void EnableDisableControls()
		{
		}

		/// <summary>
		/// Users loaded by Fill(); typed names are matched only against these.
		/// </summary>
		private Users _availableItems;

		/// <summary>
		/// Prompt text; the GotFocus handler clears the box only when its text equals this exactly,
		/// so typed names stay.
		/// </summary>
		private const string DEFAULT_TEXT = "<< Type names separated by semicolons or choose from list >>";
		private System.Drawing.FontStyle resolvedStyle;
		private ListViewColumnSorter _lvwColumnSorter;

		/// <summary>
		/// Fill() asks for page CURRENT_PAGE with PAGE_SIZE rows, which is the first 500 users.
		/// </summary>
		private const int	CURRENT_PAGE		=	1;
		private const int	PAGE_SIZE			=	500;
		private const int	MAX_RECORDS			=	500;

		public delegate void SelectionStatusChangedEventHandler(object sender, SelectionStatusEventArgs e);
		public event SelectionStatusChangedEventHandler SelectionStatusChanged;

		internal System.Windows.Forms.Label Label1;
		internal System.Windows.Forms.ComboBox cmbLookIn;
		internal System.Windows.Forms.ColumnHeader colName;
		internal System.Windows.Forms.ColumnHeader colUserID;
		internal System.Windows.Forms.Button btnAdd;
		internal System.Windows.Forms.Button btnCheckNames;
		internal System.Windows.Forms.RichTextBox txtSelectedItems;
		internal System.Windows.Forms.Button btnFilter;
		internal System.Windows.Forms.Label Label2;
		internal System.Windows.Forms.ListView lvwAvailableUsers;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public FindUsersControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.cmbLookIn = new System.Windows.Forms.ComboBox();
			this.lvwAvailableUsers = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colUserID = new System.Windows.Forms.ColumnHeader();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnCheckNames = new System.Windows.Forms.Button();
			this.txtSelectedItems = new System.Windows.Forms.RichTextBox();
			this.btnFilter = new System.Windows.Forms.Button();
			this.Label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmbLookIn
			// 
			this.cmbLookIn.SelectedIndexChanged += new System.EventHandler(this.cmbLookIn_SelectedIndexChanged);
			// 
			// lvwAvailableUsers
			// 
			this.lvwAvailableUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								this.colName,
																								this.colUserID});
			this.lvwAvailableUsers.View = System.Windows.Forms.View.Details;
			this.lvwAvailableUsers.ItemActivate += new System.EventHandler(this.lvwAvailableUsers_ItemActivate);
			this.lvwAvailableUsers.SelectedIndexChanged += new System.EventHandler(this.lvwAvailableUsers_SelectedIndexChanged);
			this.lvwAvailableUsers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwAvailableUsers_ColumnClick);
			// 
			// btnAdd
			// 
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnCheckNames
			// 
			this.btnCheckNames.Click += new System.EventHandler(this.btnCheckNames_Click);
			// 
			// txtSelectedItems
			// 
			this.txtSelectedItems.TextChanged += new System.EventHandler(this.txtSelectedItems_TextChanged);
			this.txtSelectedItems.SelectionChanged += new System.EventHandler(this.txtSelectedItems_SelectionChanged);
			this.txtSelectedItems.Protected += new System.EventHandler(this.txtSelectedItems_Protected);
			this.txtSelectedItems.GotFocus += new System.EventHandler(this.txtSelectedItems_GotFocus);
			// 
			// btnFilter
			// 
			this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
			// 
			// FindUsersControl
			// 
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.cmbLookIn);
			this.Controls.Add(this.lvwAvailableUsers);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnCheckNames);
			this.Controls.Add(this.txtSelectedItems);
			this.Controls.Add(this.btnFilter);
			this.Controls.Add(this.Label2);
			this.Load += new System.EventHandler(this.FindUsersControl_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Hidden keeps the designer from writing these runtime values into InitializeComponent.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string[] Domains 
		{
			get{ return _searchDomains;}
			set
			{
				this._searchDomains		=	value;
				this.cmbLookIn.DataSource = _searchDomains;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CurrentDomain
		{
			get{return _currentDomain;}
			set
			{
				this._currentDomain = value;
				this.cmbLookIn.SelectedItem = _currentDomain;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Session DrareTroSession
		{
			get { return _session;}
			set
			{
				this._session = value;
				// Every session assignment builds a new UserFactory, which Fill() uses to
				// enumerate users.
				this._factory = new UserFactory(_session);
			}
		}
		
		public Users SelectedItems
		{
			get { return _selectedItems;}
		}
		#endregion Public Properties

		#region Event Handlers
		private void FindUsersControl_Load(object sender, System.EventArgs e)
		{
		}

		private void btnCheckNames_Click(object sender, System.EventArgs e)
		{
		}

		private void btnFilter_Click(object sender, System.EventArgs e)
		{
		}
	
		private void lvwAvailableUsers_ItemActivate(object sender, System.EventArgs e)
		{
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
		}

		private void cmbLookIn_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void txtSelectedItems_Protected(object sender, System.EventArgs e)
		{
		}

		private void txtSelectedItems_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void lvwAvailableUsers_SelectedIndexChanged(object sender, System.EventArgs e)
		{		
		}

		private void txtSelectedItems_SelectionChanged(object sender, System.EventArgs e)
		{
		}

		private void lvwAvailableUsers_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) 
		{
		}

		private void txtSelectedItems_GotFocus(object sender, System.EventArgs e)
		{
			if (this.txtSelectedItems.Text == DEFAULT_TEXT)
				this.txtSelectedItems.Clear();
		}
		#endregion Event Handlers

		#region Public Methods
		public void Fill(string[] domains, string selectedDomain, Session connectedSession)
		{
			// The session is set first, so the factory exists before the lists are reset.
			this.DrareTroSession		=	connectedSession;
			this.Domains			=	domains;
			this.CurrentDomain		=	selectedDomain;
			this.lvwAvailableUsers.Items.Clear();
			this.txtSelectedItems.Clear();
			// The box is cleared and then refilled with the prompt, so it always starts on the
			// prompt text.
			this.txtSelectedItems.Text	=	DEFAULT_TEXT;
			// Both collections are dropped, so users from an earlier session or domain do not
			// carry over.
			this._selectedItems			=	null;
			this._availableItems		=	null;
		}

		public void Fill()
		{
			DataSet				ds;

			//This method supports our default conditions - 
			//it will fill our listview with the first 500 users it finds that they can alert.
			if (this.DrareTroSession == null)
				throw new NullReferenceException(ErrorResources.NullConnectionDetectedDrareTroUserGroupControls);

			ds		=	_factory.EnumeratePage(CURRENT_PAGE, PAGE_SIZE);	

			// The page becomes the available Users, built from the table named by
			// DraretroAdministrationConstants.DataTableName, with the alert-enumeration command
			// and the user JID column passed along.
			_availableItems = new Users(_factory, ds, DraretroAdministrationConstants.DataTableName, UserFactory.Command_EnumerateAllAlerters, CommonDataColumns.MetaFieldUserJID, DrareTroSession.ClientJID);
			this.BindAvailableList();
		}
		
		#endregion Public Methods

		#region Private Methods
		private void BindAvailableList()
		{
		}

		private void AddCurrentlySelectedItems()
		{
			txtSelectedItems.Text = this.txtSelectedItems.Text+" ";
			// Example: "alice; bob;" becomes "alice; bob; " and splits into "alice", " bob" and "
			// "; trimming spaces and semicolons gives "alice", "bob" and an empty token, which is
			// skipped.
			string[] numbers = this.txtSelectedItems.Text.Split(new char[] {';'});

			// The text box's TextChanged and SelectionChanged handlers are detached during
			// matching and attached again at the end, so they do not run while users are added.
			this.txtSelectedItems.SelectionChanged -=new EventHandler(this.txtSelectedItems_SelectionChanged);
			this.txtSelectedItems.TextChanged -=new EventHandler(this.txtSelectedItems_TextChanged);

			lock (this.txtSelectedItems)
			{
				for (int i =0; i<numbers.Length; i++)
				{
					string s = numbers[i].Trim(new char[]{' ', ';'});
					if(s.Length > 0) 
						{
							foreach (User user in _availableItems.Values)
							{
								JabberID id		=	user.JabberID;
								
								System.Diagnostics.Debug.WriteLine(user.JabberID.ToString());
								// This compares only the user part of the JID and is
								// case-sensitive, so "Alice" does not match "alice", and the
								// domain plays no part.
								if (id.UserName.CompareTo(s) == 0)
								{
									this.AddItem(user);
									// The scan goes on after a match, so every available user with
									// the same user name is passed to AddItem.
									continue;
								}
							}
						}
					}
			}
			this.txtSelectedItems.TextChanged +=new EventHandler(this.txtSelectedItems_TextChanged);
			this.txtSelectedItems.SelectionChanged +=new EventHandler(this.txtSelectedItems_SelectionChanged);
		}

		public int SelectedCount
		{
			// A null selection counts as zero.
			get { return _selectedItems == null ? 0 : _selectedItems.Count; }
		}

		public bool CheckNames() 
		{
			return false;
		}

		private bool AddItem(User u)
		{
			bool b;
			lock (this._selectedItems)
			{
				// Checking the JID before adding keeps each JID in the selection at most once; the
				// result is true only when the user was added.
				b = !_selectedItems.Contains(u.JabberID);
				if (b)
					_selectedItems.Add(u);
			}
			return b;
		}
		#endregion Private Methods
	}

	/// <summary>
	/// Carries a SelectionStatusEnum value to handlers of SelectionStatusChanged.
	/// </summary>
	public class SelectionStatusEventArgs : EventArgs
	{
		public SelectionStatusEnum SelectionStatus;

		internal SelectionStatusEventArgs(SelectionStatusEnum status)
		{
			this.SelectionStatus = status;
		}
	}
}
