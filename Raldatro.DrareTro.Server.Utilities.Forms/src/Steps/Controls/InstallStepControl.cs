using Raldatro.DrareTro.Server.Utilities.Install;
using System.ComponentModel;
using System.Windows.Forms;
namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// Handles a step in the required installation wizard. 
	///	Also handles the wizard interactions (user Control for the WindowForm).
	/// </summary>
	public class InstallStepControl : System.Windows.Forms.UserControl, IInstallStep
	{
		#region Member Variables
		/// <summary>
		/// Whether or not this step has finished, so the next one can display.
		/// </summary>
		private bool _isFinished;
		private bool _isBeginning;
		/// <summary>
		/// The user's current dialog selection.
		/// </summary>
		private volatile UserMessageResult _result;
		private System.ComponentModel.IContainer components;
		private string _primaryHeading = "";
		private string _secondaryHeading = "";
		#endregion


		/// <summary>
		/// Constructor
		/// </summary>
		public InstallStepControl()
			: base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();			
		}

		#region IInstallStep Interface

		/// <summary>
		/// Called to extract information from the UI controls and add it to the InstallOptions object.
		/// </summary>
		public virtual void FillContext(InstallOptions options) { }

		/// <summary>
		/// Validates the step. If false, the user can't proceed with "Next."
		/// </summary>
		public virtual bool ForceValidation() { return true; }
														   
    /// <summary>
    /// Set to false to skip the step.
    /// </summary>
    public virtual bool GetIsDisplayable(InstallOptions options) { return true; }

		/// <summary>
		/// Populate any data in your various tasks that will be invisible to the user
		/// and must not be re-enterable.
		/// </summary>
		public virtual void PreIntialize(InstallOptions options) { return; }

		/// <summary>
		/// Called after all steps have had a chance to PreInitialize.
		/// 
		/// This function is called even if the user moves back a step and calls
		/// ShowDialog again.  Therefore, you should not allow this to be called
		/// more than once unless you are allowing the user to correct errors at
		/// this point (bad db password, for example).
		/// </summary>
		public virtual void PostIntialize() { return; }

		/// <summary>
		/// Enables or disables the next button.
		/// </summary>
		public bool NextEnabled
		{
			get
			{
				return WizardForm.Instance.NextButton.Enabled;
			}
			set
			{
				// Only the step on show may change the shared button. A step that is not current
				// cannot turn Next on or off for another step, but the getter still reports the
				// shared button's state.
				if (WizardForm.Instance.CurrentStep == this)
					WizardForm.Instance.NextButton.Enabled = value;
			}
		}

		/// <summary>
		/// Enables or disables the back button.
		/// </summary>
		public bool BackEnabled
		{
			get
			{
				return WizardForm.Instance.BackButton.Enabled;
			}
			set
			{
				// Same rule as NextEnabled: writes from a step that is not current are ignored.
				if (WizardForm.Instance.CurrentStep == this)
					WizardForm.Instance.BackButton.Enabled = value;
			}
		}
		/// <summary>
		/// Gets or sets the flag indicating if this step has finished, so the next one can display.
		/// Decouples WizardForm from the preceding step.
		/// </summary>
		public bool IsFinished
		{
			get { return _isFinished; }
			set { _isFinished = value; }
		}

		/// <summary>
		/// Gets or sets the flag indicating if this step has finished optional data collection wizard, OR it does not apply.
		/// Decouples WizardForm from the preceding step.
		/// </summary>
		public bool IsBeginning
		{
			get { return _isBeginning; }
			set { _isBeginning = value; }
		}

		#endregion

		#region Wizard Design-time Items

		[Category("Appearance")]
		[Description("The heading that is displayed at the top of the host form and in the caption.")]
		[DefaultValue("")]
		public string PrimaryHeading
		{
			get { return _primaryHeading; }
			set { _primaryHeading = value; }
		}
		/// <summary>
		/// The heading that is displayed under the PrimaryHeading.
		/// </summary>
		[Category("Appearance")]
		[Description("The heading that is displayed under the PrimaryHeading.")]
		[DefaultValue("")]
		public string SecondaryHeading
		{
			get { return _secondaryHeading; }
			set { _secondaryHeading = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Called at the beginning of a wait process.  Sets the Cursor to a wait
		/// and disables the window.
		/// </summary>
		public virtual void StartWait()
		{
			Enabled = false;
			Cursor = Cursors.WaitCursor;
		}

		/// <summary>
		/// Called at the end of a wait process.  Restores the cursor and enables
		/// the window.
		/// </summary>
		public virtual void EndWait()
		{
			Cursor = Cursors.Default;
			Enabled = true;
		}

		/// <summary>
		/// Displays the dialog to the user and waits for the user to press "Next"
		/// or cancel.
		/// </summary>
		/// <returns>Either UserMessageResult.OK or UserMessageResult.Cancel depending
		/// on the user's selection.  By default it returns UserMessageResult.OK.</returns>
		public virtual UserMessageResult ShowDialog(IInstallStep previousItem)
		{
			// Reset first so a result left over from an earlier call cannot end the wait loop at
			// once.
			_result = UserMessageResult.None;
			WizardForm.ShowInstance(this);
			// Handlers are attached only while this step is waiting and are removed in the finally
			// block. Without that, a step shown earlier would still react to the shared buttons
			// after the wizard moved on.
			WizardForm.Instance.Cancel += Instance_Cancel;
			WizardForm.Instance.Next += Instance_Next;
			WizardForm.Instance.Back += Instance_Back;

			try
			{
				// The loop runs on the UI thread. DoEvents processes the button clicks that set
				// _result, and Sleep(1) keeps the loop from spinning a core at full speed. _result
				// is volatile so each check reads the value the handlers wrote.
				while (_result == UserMessageResult.None)
				{
					System.Threading.Thread.Sleep(1);
					System.Windows.Forms.Application.DoEvents();
				}
			}
			finally
			{
				WizardForm.Instance.Cancel -= Instance_Cancel;
				WizardForm.Instance.Next -= Instance_Next;
				WizardForm.Instance.Back -= Instance_Back;

			}

			// Always OK, Previous or Cancel here, because the loop only exits once a handler has
			// replaced None.
			return _result;
		}

		#endregion

		#region Event Handlers


		/// <summary>
		/// Doesn't validate.  Always proceeds to the previous step.
		/// </summary>
		void Instance_Back(object sender, System.EventArgs e)
		{
			// Back never calls ForceValidation, so the user can always leave a step that has
			// invalid input.
			_result = UserMessageResult.Abort;
		}

		/// <summary>
		/// If validation succeeds, proceeds to the next step.
		/// </summary>
		protected void Instance_Next(object sender, System.EventArgs e)
		{
			// When validation fails, _result stays None. The loop keeps running and the user stays
			// on this step.
			if (ForceValidation())
				_result = UserMessageResult.OK;
		}

		/// <summary>
		/// Clean-up and exit;
		/// </summary>
		private void Instance_Cancel(object sender, System.EventArgs e)
		{
			_result = UserMessageResult.Cancel;
		}

		#endregion

		#region Protected Methods
		/// <summary>
		/// The provider belongs to the host form and is shared by all steps, so errors a step sets
		/// stay after that step is hidden.
		/// </summary>
		protected System.Windows.Forms.ErrorProvider InstallStepErrorProvider
		{
			get
			{
				return WizardForm.Instance.InstallStepErrorProvider;
			}
		}
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
        if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
			
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// InstallStepControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "InstallStepControl";
			this.Size = new System.Drawing.Size(504, 264);
			this.ResumeLayout(false);

		}
		#endregion

		#region IInstallStep Members


		/// <summary>
		/// Explicit interface member that forwards to Control.Hide, so the wizard can hide a step
		/// through IInstallStep.
		/// </summary>
		void IInstallStep.Hide()
		{
			this.Hide();
		}

		#endregion
	}
}
