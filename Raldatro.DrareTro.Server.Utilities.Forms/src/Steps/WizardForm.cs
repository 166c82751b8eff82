/*
 * Hosts one install step control at a time in a group box under a white heading panel, with
 * Cancel, Back and Next buttons that raise events for outside code to handle. A static instance is
 * created on first use of the type and reused by ShowInstance, which assigns CurrentStep, runs the
 * step's PostIntialize and shows the form. Setting CurrentStep copies the step's headings and
 * flags into the labels and buttons and picks a control to focus. StartWait(string) and EndWait
 * are meant to be called in pairs, from any thread: they swap the step for a wait control and keep
 * a depth count so that nested pairs restore the buttons once. The constructor also appends a
 * session header to a log file and starts a FileTraceListener on it.
 */
namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System;
    using System.Threading;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls;
    using Raldatro.Trace;
    using System.IO;

    public class WizardForm : Form {
        /// <summary>
        /// One form is created when the type is first used. ShowInstance reuses it.
        /// </summary>
        private static WizardForm _instance = new WizardForm();
        internal Panel Panel1;
        protected Label SecondaryHeadingLabel;
        protected Label PrimaryHeadingLabel;
        internal PictureBox PictureBox1;
        internal ErrorProvider InstallStepErrorProvider;
        internal Button CancelBtn;
        internal Button BackButton;
        internal Button NextButton;
        internal GroupBox ControlGroupBox;
        internal ToolTip InstallStepToolTips;
        /// <summary>
        /// Shown in place of ControlGroupBox while a wait is active, and carries the wait message.
        /// </summary>
        private PleaseWaitControl pleaseWaitControl1;
        /// <summary>
        /// Backing delegates for the three events, null while nobody is subscribed; OnCancel,
        /// OnBack and OnNext invoke them.
        /// </summary>
        private EventHandler CancelEvent;
        private EventHandler BackEvent;
        private EventHandler NextEvent;
        private bool _isBeginning;
        private bool _isFinished;
        private InstallStepControl _currentStep;
        private IContainer components;
        /// <summary>
        /// Button states saved by the outermost StartWait(string) and written back by the EndWait
        /// that brings _waitingCount to zero.
        /// </summary>
        private bool _nextWasEnabled;
        private bool _backWasEnabled;
        /// <summary>
        /// Wait depth: incremented only by StartWait(string) and decremented by every EndWait.
        /// </summary>
        private int _waitingCount;
        private FileTraceListener _traceListener;

        /// <summary>
        /// Synchronized accessors lock on this instance, so concurrent subscribers don't lose each
        /// other's handlers.
        /// </summary>
        public event EventHandler Cancel { [MethodImpl(MethodImplOptions.Synchronized)] add {
            CancelEvent = (EventHandler)Delegate.Combine(CancelEvent, value);
        } [MethodImpl(MethodImplOptions.Synchronized)] remove {
            CancelEvent = (EventHandler)Delegate.Remove(CancelEvent, value);
        } }

        public event EventHandler Back { [MethodImpl(MethodImplOptions.Synchronized)] add {
            BackEvent = (EventHandler)Delegate.Combine(BackEvent, value);
        } [MethodImpl(MethodImplOptions.Synchronized)] remove {
            BackEvent = (EventHandler)Delegate.Remove(BackEvent, value);
        } }

        public event EventHandler Next { [MethodImpl(MethodImplOptions.Synchronized)] add {
            NextEvent = (EventHandler)Delegate.Combine(NextEvent, value);
        } [MethodImpl(MethodImplOptions.Synchronized)] remove {
            NextEvent = (EventHandler)Delegate.Remove(NextEvent, value);
        } }

        /// <summary>
        /// Because the static field initializer calls this constructor, a failure while opening the
        /// log surfaces as a TypeInitializationException on first use of WizardForm.
        /// </summary>
        public WizardForm() {
            InitializeComponent();
            _traceListener = InitializeTraceListener();
        }

        /// <summary>
        /// May return a form that has already been disposed; ShowInstance replaces such a form, but
        /// this property does not.
        /// </summary>
        public static WizardForm Instance => _instance;

        public static void ShowInstance(InstallStepControl currentStep) {
            try {
                if (_instance == null) {
                    _instance = new WizardForm();
                }

                _instance.CurrentStep = currentStep;
                // PostIntialize runs only after the step is hosted and its headings and buttons
                // are set.
                _instance.CurrentStep.PostIntialize();
                _instance.ShowAndBringToFront();
            }
            catch (ObjectDisposedException) {
                // A disposed form is replaced and the whole sequence is retried. If the exception
                // came from showing the form, PostIntialize runs a second time on the new form.
                _instance = new WizardForm();
                ShowInstance(currentStep);
            }
        }

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// For example, an assembly in C:\App writes to C:\App\InstallWizard.log, and each session
        /// adds two blank lines and then a "----- Start &lt;local time&gt; -----" line.
        /// </summary>
        private static FileTraceListener InitializeTraceListener() {
            // The log sits beside the assembly and is appended to across sessions.
            string logFile = Path.Combine(Path.GetDirectoryName(typeof(WizardForm).Assembly.Location), "InstallWizard.log");
            StreamWriter writer = null;
            try {
                if (File.Exists(logFile)) {
                    writer = File.AppendText(logFile);
                }
                else {
                    writer = File.CreateText(logFile);
                }

                // The session header is written and the writer disposed before the listener opens
                // the same file. An I/O failure here propagates out of the constructor.
                writer.WriteLine(string.Format("{0}{0}----- Start {1} -----", Environment.NewLine, DateTime.Now));
            }
            finally {
                if (writer != null) writer.Dispose();
            }

            FileTraceListener fileTraceListener = new FileTraceListener(logFile);
            fileTraceListener.GlobalTraceLevel = FileTraceListener.FileTraceLevel.Step;
            fileTraceListener.Start();
            return fileTraceListener;
        }

        /// <summary>
        /// A minimized form is first set back to Normal, so that showing and activating it brings
        /// the window up at its normal size.
        /// </summary>
        protected virtual void ShowAndBringToFront() {
            if (this.WindowState == FormWindowState.Minimized)
                this.WindowState = FormWindowState.Normal;

            this.Show();
            // Reading Handle creates the window handle if it does not exist yet.
            if (this.Handle != IntPtr.Zero)
                Activate();
        }

        /// <summary>
        /// Each click handler only forwards to a virtual On method, so subclasses can change what a
        /// button does without rewiring events.
        /// </summary>
        private void CancelBtn_Click(object sender, EventArgs e) {
            OnCancel();
        }

        private void BackButton_Click(object sender, EventArgs e) {
            OnBack();
        }

        private void NextButton_Click(object sender, EventArgs e) {
            OnNext();
        }

        public InstallStepControl CurrentStep {
            get => _currentStep;
            set {
                // Setting null clears the group box but leaves the headings, the title and the
                // button states as they were.
                _currentStep = value;
                // The old step is removed and the new one docked while layout is suspended. The
                // finally block still resumes layout if adding throws.
                ControlGroupBox.SuspendLayout();
                try {
                    ControlGroupBox.Controls.Clear();
                    if (value != null)
                {
                        ControlGroupBox.Controls.Add(value);
                        value.Dock = DockStyle.Fill;
                        value.Visible = true;
                        value.BringToFront();
                    }
                }
                finally {
                    ControlGroupBox.ResumeLayout(true);
                }

                if (value != null)
                {
                    PrimaryHeadingLabel.Text = value.PrimaryHeading;
                    // For example, a PrimaryHeading of "Database" gives the title "DrareTro
                    // Configuration - Database".
                    this.Text = $"DrareTro Configuration - {value.PrimaryHeading}";
                    SecondaryHeadingLabel.Text = value.SecondaryHeading;
                    // These setters also set Back's Enabled state and Next's caption, so the
                    // buttons follow whichever step is hosted.
                    IsBeginning = value.IsBeginning;
                    IsFinished = value.IsFinished;

                    // A step with no children gets focus itself, and the focus scan below is
                    // skipped.
                    if (value.Controls.Count == 0)
                    {
                        value.Select();
                        return;
                    }

                    Control nextControl = null;
                    // The focus target is the enabled, focusable tab stop with the lowest
                    // TabIndex. Because the comparison is strict, a tie goes to the earlier child.
                    // For example, TabIndex 3, 1, 1 picks the second child.
                    int lowestTabIndex = int.MaxValue;
                    int lastIndex = value.Controls.Count - 1;
                    for (int index = 0; index <= lastIndex; ++index)
                    {
                        Control control = value.Controls[index];
                        // Enabled is checked on its own as well, so a disabled child is never
                        // chosen even when it is a tab stop with the lowest TabIndex.
                        if (control.CanFocus && control.TabStop && control.TabIndex < lowestTabIndex && control.Enabled)
                        {
                            nextControl = control;
                            lowestTabIndex = control.TabIndex;
                        }
                    }

                    if (nextControl != null)
                    {
                        value.ActiveControl = nextControl;
                        // Text in a TextBox is selected so that typing replaces the previous
                        // value.
                        nextControl.Focus();
                        if (nextControl is TextBox)
                        {
                            ((TextBox)nextControl).Select();
                            ((TextBox)nextControl).SelectAll();
                        }
                    }
                }
            }
        }

        public bool IsBeginning {
            get => _isBeginning;
            set {
                _isBeginning = value;
                // Back is disabled on the first step.
                BackButton.Enabled = !value;
            }
        }

        public bool IsFinished {
            get => _isFinished;
            set {
                _isFinished = value;
                // The ampersand marks the mnemonic letter. Since NextButton is the form's
                // AcceptButton, Enter also triggers Finish or Next.
                if (value) {
                    NextButton.Text = "&Finish";
                }
                else {
                    NextButton.Text = "&Next >";
                }
            }
        }

        /// <summary>
        /// Raised with this form as the sender; nothing happens when there are no subscribers.
        /// </summary>
        protected virtual void OnCancel() {
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnBack() {
            BackEvent?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnNext() {
            NextEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Changes only the cursor: it does not touch _waitingCount, the buttons or the headings.
        /// </summary>
        public void StartWait() {
            // Invoke marshals the call to the UI thread and blocks the caller until it completes.
            if (this.InvokeRequired) {
                Invoke((ThreadStart)StartWait);
                return;
            }

            Cursor = Cursors.WaitCursor;
        }

        public void StartWait(string message) {
            if (this.InvokeRequired) {
                // The typed delegate is needed because ThreadStart takes no argument and the
                // message must cross to the UI thread.
                Invoke((StartWaitDelegate)StartWait, message);
                return;
            }

            // Only the outermost StartWait records the button states, because nested calls would
            // otherwise save the already-disabled buttons. For example, two nested waits save the
            // states once and restore them on the second EndWait.
            _waitingCount++;
            if (_waitingCount == 1) {
                _nextWasEnabled = NextButton.Enabled;
                _backWasEnabled = BackButton.Enabled;
            }

            // Cancel is disabled along with Next and Back, so the user cannot leave the step while
            // a wait is in progress.
            CancelBtn.Enabled = false;
            Cursor = Cursors.WaitCursor;
            PrimaryHeadingLabel.Text = "Please Wait...";
            this.Text = "DrareTro Server Configuration - Please Wait";
            SecondaryHeadingLabel.Text = message;
            pleaseWaitControl1.WaitMessage = message;
            NextButton.Enabled = false;
            BackButton.Enabled = false;
            pleaseWaitControl1.Visible = true;
            // Hiding the group box leaves pleaseWaitControl1 as the only thing shown in the body
            // of the form.
            ControlGroupBox.Visible = false;
            // A hidden form is shown so the wait message is visible.
            if (!Visible) {
                ShowAndBringToFront();
            }
        }

        public void EndWait() {
            if (this.InvokeRequired) {
                Invoke((ThreadStart)EndWait);
                return;
            }

            // Unlike Next and Back, Cancel, the wait control, the group box and the cursor are
            // restored on every EndWait, including the inner ones of a nested pair.
            CancelBtn.Enabled = true;
            // Headings are put back only for a step that is not finished. On a finished step the
            // wait headings stay.
            if (CurrentStep != null && !IsFinished) {
                PrimaryHeadingLabel.Text = CurrentStep.PrimaryHeading;
                this.Text = $"DrareTro Configuration - {CurrentStep.PrimaryHeading}";
                SecondaryHeadingLabel.Text = CurrentStep.SecondaryHeading;
            }

            // Buttons are restored only when the count returns to zero. Inner EndWait calls leave
            // Next and Back disabled.
            _waitingCount--;
            // For example, with two nested waits the first EndWait moves the count from 2 to 1 and
            // leaves Next and Back disabled. The second moves it to 0 and restores the states
            // saved before the first wait.
            if (_waitingCount == 0) {
                NextButton.Enabled = _nextWasEnabled;
                BackButton.Enabled = _backWasEnabled;
            }

            pleaseWaitControl1.Visible = false;
            ControlGroupBox.Visible = true;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// components owns the error provider and the tooltip, while the base Dispose disposes the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed 516 by 393 dialog: a 72-pixel header docked to the top with the two
        /// heading labels and an image, the step group box below it, the hidden wait control, and
        /// the three buttons anchored bottom-right. AcceptButton and CancelButton let Enter and
        /// Escape click Next and Cancel. ControlBox is false, so the title bar has no close button.
        /// CausesValidation is false on Back and Cancel, so those buttons still respond while a
        /// field fails validation.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(WizardForm));
            Panel1 = new Panel();
            SecondaryHeadingLabel = new Label();
            PrimaryHeadingLabel = new Label();
            PictureBox1 = new PictureBox();
            InstallStepErrorProvider = new ErrorProvider(components);
            CancelBtn = new Button();
            InstallStepToolTips = new ToolTip(components);
            BackButton = new Button();
            NextButton = new Button();
            ControlGroupBox = new GroupBox();
            pleaseWaitControl1 = new PleaseWaitControl();
            Panel1.SuspendLayout();
            ((ISupportInitialize)PictureBox1).BeginInit();
            ((ISupportInitialize)InstallStepErrorProvider).BeginInit();
            SuspendLayout();
            Panel1.BackColor = Color.White;
            Panel1.Controls.Add(SecondaryHeadingLabel);
            Panel1.Controls.Add(PrimaryHeadingLabel);
            Panel1.Controls.Add(PictureBox1);
            Panel1.Dock = DockStyle.Top;
            Panel1.Location = new Point(0, 0);
            Panel1.Name = "Panel1";
            Panel1.Size = new Size(516, 72);
            Panel1.TabIndex = 28;
            SecondaryHeadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            SecondaryHeadingLabel.BackColor = Color.White;
            SecondaryHeadingLabel.FlatStyle = FlatStyle.System;
            SecondaryHeadingLabel.Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            SecondaryHeadingLabel.Location = new Point(18, 42);
            SecondaryHeadingLabel.Name = "SecondaryHeadingLabel";
            SecondaryHeadingLabel.Size = new Size(340, 23);
            SecondaryHeadingLabel.TabIndex = 24;
            SecondaryHeadingLabel.Text = "Secondary InstallStep Heading";
            PrimaryHeadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            PrimaryHeadingLabel.BackColor = Color.White;
            PrimaryHeadingLabel.FlatStyle = FlatStyle.System;
            PrimaryHeadingLabel.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            PrimaryHeadingLabel.Location = new Point(16, 18);
            PrimaryHeadingLabel.Name = "PrimaryHeadingLabel";
            PrimaryHeadingLabel.Size = new Size(342, 24);
            PrimaryHeadingLabel.TabIndex = 23;
            PrimaryHeadingLabel.Text = "Primary InstallStep Heading";
            PictureBox1.Dock = DockStyle.Right;
            PictureBox1.Image = (Image)resources.GetObject("PictureBox1.Image");
            PictureBox1.Location = new Point(16, 0);
            PictureBox1.Name = "PictureBox1";
            PictureBox1.Size = new Size(500, 72);
            PictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            PictureBox1.TabIndex = 22;
            PictureBox1.TabStop = false;
            InstallStepErrorProvider.ContainerControl = this;
            CancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CancelBtn.CausesValidation = false;
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.FlatStyle = FlatStyle.System;
            CancelBtn.Location = new Point(249, 364);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new Size(80, 24);
            CancelBtn.TabIndex = 30;
            CancelBtn.Text = "&Cancel";
            CancelBtn.Click += CancelBtn_Click;
            InstallStepToolTips.ShowAlways = true;
            BackButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            BackButton.CausesValidation = false;
            BackButton.FlatStyle = FlatStyle.System;
            BackButton.Location = new Point(337, 364);
            BackButton.Name = "BackButton";
            BackButton.Size = new Size(80, 24);
            BackButton.TabIndex = 31;
            BackButton.Text = "< &Back";
            BackButton.Click += BackButton_Click;
            NextButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            NextButton.FlatStyle = FlatStyle.System;
            NextButton.Location = new Point(425, 364);
            NextButton.Name = "NextButton";
            NextButton.Size = new Size(80, 24);
            NextButton.TabIndex = 32;
            NextButton.Text = "&Next >";
            NextButton.Click += NextButton_Click;
            ControlGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ControlGroupBox.FlatStyle = FlatStyle.System;
            ControlGroupBox.Location = new Point(3, 71);
            ControlGroupBox.Name = "ControlGroupBox";
            ControlGroupBox.Size = new Size(510, 280);
            ControlGroupBox.TabIndex = 24;
            ControlGroupBox.TabStop = false;
            pleaseWaitControl1.BackColor = System.Drawing.Color.Transparent;
            pleaseWaitControl1.Location = new Point(52, 168);
            pleaseWaitControl1.Name = "pleaseWaitControl1";
            pleaseWaitControl1.Size = new Size(413, 101);
            pleaseWaitControl1.TabIndex = 0;
            pleaseWaitControl1.Visible = false;
            pleaseWaitControl1.WaitMessage = "";
            AcceptButton = NextButton;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelBtn;
            ClientSize = new Size(516, 393);
            ControlBox = false;
            Controls.Add(pleaseWaitControl1);
            Controls.Add(Panel1);
            Controls.Add(CancelBtn);
            Controls.Add(BackButton);
            Controls.Add(NextButton);
            Controls.Add(ControlGroupBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            Name = nameof(WizardForm);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Configuration Wizard";
            Panel1.ResumeLayout(false);
            Panel1.PerformLayout();
            ((ISupportInitialize)PictureBox1).EndInit();
            ((ISupportInitialize)InstallStepErrorProvider).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Matches StartWait(string) so that Invoke can pass the message to the UI thread.
        /// </summary>
        private delegate void StartWaitDelegate(string message);
    }
}
