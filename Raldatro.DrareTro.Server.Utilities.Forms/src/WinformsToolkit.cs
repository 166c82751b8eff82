using System;
using System.Windows.Forms;

using Raldatro.DrareTro.Server.Utilities.Forms.Steps;


namespace Raldatro.DrareTro.Server.Utilities.Forms {
	/// <summary>
	/// WinformsToolkit encapsulates toolkit specific calls in the Winforms toolkit. 
	/// </summary>
	public class WinformsToolkit  : IInterfaceToolkit {

        /// <summary>
        /// Single shared instance, created when the class is first used. The constructor is
        /// private.
        /// </summary>
        private static IInterfaceToolkit _instance = new WinformsToolkit();

        public static IInterfaceToolkit Instance
        {
            get { return _instance; }
        }


        /// <summary>
        /// Construct an toolkit object. There is one instance per application
        /// so this is private and forces use of the static Instance property.
        /// </summary>
        private WinformsToolkit() { 
            // do nothing
        }

        /// <summary>
        /// Initialize the toolkit. This must be called once before using the
        /// toolkit.
        /// </summary>
        /// <returns>true if initialization is successful, false otherwise</returns>
        public bool Initialize() {

            // The handler is attached before any form runs, so UI-thread exceptions reach
            // ErrorHandler and not the default dialog.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ErrorHandler.OnThreadException);

            Application.EnableVisualStyles();
            // Handles pending messages right after turning on visual styles.
            Application.DoEvents();

            return true;
        }

        /// <summary>
        /// Run the toolkit. The process is blocked while the user interface
        /// is active.
        /// </summary>
        public void Run() {

            // Runs the message loop with no main form, so the loop keeps going until something
            // calls Application.Exit.
            Application.Run();

        }

        /// <summary>
        /// Process and execute any work that may be in the toolkit's message
        /// loop.
        /// </summary>
        public void DoEvents() {

            Application.DoEvents();
        }

        /// <summary>
        /// Displays a message box.
        /// </summary>
        /// <param name="text">Text to be displayed in the message box</param>
        /// <returns>UserMessageResult</returns>
		public UserMessageResult ShowMessage(string text) {

            return ConvertDialogResult(MessageBox.Show(text));
		}
		
        /// <summary>
        /// Displays a message box.
        /// </summary>
        /// <param name="text">Text to be displayed in the message box</param>
        /// <param name="caption">Caption of the message dialog</param>
        /// <returns>UserMessageResult</returns>
		public UserMessageResult ShowMessage(string text, string caption) {

            return ConvertDialogResult(MessageBox.Show(text, caption));
		}
		
        /// <summary>
        /// Displays a message box.
        /// </summary>
        /// <param name="text">Text to be displayed in the message box</param>
        /// <param name="caption">Caption of the message dialog</param>
        /// <param name="options">UserMessageOptions</param>
        /// <returns>UserMessageResult</returns>
		public UserMessageResult ShowMessage(string text, string caption, UserMessageOptions options) {

            return ConvertDialogResult(MessageBox.Show(text, caption,
                ConvertMessageOptions(options)));
		}
		
        /// <summary>
        /// Displays a message box.
        /// </summary>
        /// <param name="text">Text to be displayed in the message box</param>
        /// <param name="caption">Caption of the message dialog</param>
        /// <param name="options">UserMessageOptions</param>
        /// <param name="symbol">UserMessageSymbol</param>
        /// <returns>UserMessageResult</returns>
		public UserMessageResult ShowMessage(string text, string caption, UserMessageOptions options, UserMessageSymbol symbol) {

            return ConvertDialogResult(MessageBox.Show(text, caption, 
                ConvertMessageOptions(options), ConvertMessageSymbol(symbol)));
		}


        /// <summary>
        /// Start the waiting indicator. The wait indicator is just an
        /// arbitrary dialog of sorts that tells the user to wait a bit.
        /// Usually implemented with an egg timer, or rotating hour glass.
        /// </summary>
        /// <param name="message">message to present to the user so 
        /// they know why they are waiting</param>
        public void StartWait(string message) {
            // Wait indicators go to the single WizardForm instance, so that form must exist before
            // StartWait or EndWait is called.
            WizardForm.Instance.StartWait(message);
        }

        /// <summary>
        /// End the waiting indicator.
        /// </summary>
        public void EndWait() {
            WizardForm.Instance.EndWait();
        }





		#region Reference translation between Toolkit and Winforms

        /// <summary>
        /// These conversions cast by number, so the two enums must keep matching values. Any value
        /// with no match passes through unchecked.
        /// </summary>
        internal static UserMessageResult ConvertDialogResult(DialogResult result) {
            return (UserMessageResult)Convert.ToInt32(result);
        }

        internal static DialogResult ConvertDialogResult(UserMessageResult result) {
            return (DialogResult)Convert.ToInt32(result);
        }


        internal static UserMessageOptions ConvertMessageOptions(MessageBoxButtons buttons) {
            return (UserMessageOptions)Convert.ToInt32(buttons);
        }

        /// <summary>
        /// The button set is cast by number as well, so each UserMessageOptions member must share
        /// its value with the matching MessageBoxButtons member.
        /// </summary>
        internal static MessageBoxButtons ConvertMessageOptions(UserMessageOptions options) {
            return (MessageBoxButtons)Convert.ToInt32(options);
        }


        /// <summary>
        /// Icons are mapped by name because MessageBoxIcon has aliases with the same values, for
        /// example Error equals Hand. A cast would not fit. Unknown icons become None.
        /// </summary>
        internal static UserMessageSymbol ConvertMessageSymbol(MessageBoxIcon icon) {
            switch (icon) {
                case MessageBoxIcon.Hand: 
                    return UserMessageSymbol.Error;
                case MessageBoxIcon.Exclamation: 
                    return UserMessageSymbol.Warning;
                case MessageBoxIcon.Asterisk:
                    return UserMessageSymbol.Information;
                case MessageBoxIcon.None:
                    return UserMessageSymbol.None;
                case MessageBoxIcon.Question:
                    return UserMessageSymbol.Question;
                default:
                    return UserMessageSymbol.None;
            }
        }

        /// <summary>
        /// Unknown symbols show no icon.
        /// </summary>
        internal static MessageBoxIcon ConvertMessageSymbol(UserMessageSymbol symbol) {
            switch (symbol) {
                case UserMessageSymbol.Error:
                    return MessageBoxIcon.Hand;
                case UserMessageSymbol.Warning:
                    return MessageBoxIcon.Exclamation;
                case UserMessageSymbol.Information:
                    return MessageBoxIcon.Asterisk;
                case UserMessageSymbol.None:
                    return MessageBoxIcon.None;
                case UserMessageSymbol.Question:
                    return MessageBoxIcon.Question;
                default:
                    return MessageBoxIcon.None;
            }
        }


        #endregion



    }
}
