/*
 * Traces a message at a severity level and then shows it in a message box whose caption and icon
 * match that level. Two methods that take a parent control check InvokeRequired and route the box
 * to the control's UI thread through Invoke. The error and warning methods that take an exception
 * pass the text through GetErrorDisplayText before showing it.
 */
using System;
using System.Windows.Forms;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Administration.Client
{
  /// <summary>
  /// Singleton class to display the DrareTro Administration client's messages.
  /// </summary>
	[Traceable( TraceLevel.Warning )]
  public static class MessageHandler
  {
		#region Methods

  	/// <summary>
  	/// Returns the message unchanged, so the exception never alters the text shown; callers that
  	/// trace it still log it.
  	/// </summary>
  	public static string GetErrorDisplayText(string message, Exception ex)
  	{
  		return message;
  	}

		public static void ShowError(Control parent, string message, Exception ex)
		{
			message = GetErrorDisplayText(message, ex);

			// Captures the parent and the formatted message so one lambda can run directly or
			// through Invoke.
			EmptyDelegate showError = () => MessageBox.Show(parent, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

			// Invoke blocks until the UI thread has shown the box and the user has closed it.
			if (parent.InvokeRequired)
				parent.Invoke(showError);
			else
				showError();
		}

		public static DialogResult ShowDialog(Control parent, string text, string caption, MessageBoxButtons buttons)
		{
			// Calls ShowDialog again on the owning thread, where InvokeRequired is false, and
			// casts the boxed result back to DialogResult.
			if (parent.InvokeRequired)
				return (DialogResult)parent.Invoke( new showDialogDelegate( ShowDialog ), new object[] { parent, text, caption, buttons } );
			else
				return MessageBox.Show(parent, text, caption, buttons, MessageBoxIcon.Warning);
		}

		public static void ShowError(Control parent, string message)
		{
			Raldatro.Trace.WTrace.TraceError( message, typeof( MessageHandler ) );
			MessageBox.Show(parent, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowError(string message)
		{
			Raldatro.Trace.WTrace.TraceError(message, typeof( MessageHandler ) );
			MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowError(string message, Exception ex)
		{
      // The exception goes only into the trace entry, as the second format argument after the
      // message.
      Raldatro.Trace.WTrace.TraceError( typeof( MessageHandler ), "{0}: {1}", message, ex );
			message = GetErrorDisplayText(message, ex);
			MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowWarning(string message)
		{
			Raldatro.Trace.WTrace.TraceWarning(message, typeof(MessageHandler));
			MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void ShowWarning(string message, Exception ex)
		{
      Raldatro.Trace.WTrace.TraceWarning( typeof( MessageHandler ), "{0}: {1}", message, ex );
			message = GetErrorDisplayText(message, ex);
			MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void ShowInformation(string message)
		{
			Raldatro.Trace.WTrace.TraceInfo( message, typeof( MessageHandler ) );
			MessageBox.Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

  	#endregion Methods

		#region Delegates

		/// <summary>
		/// Has the same signature as ShowDialog so Invoke can call it with the packed argument
		/// array.
		/// </summary>
		private delegate DialogResult showDialogDelegate( Control parent, string text, string caption, MessageBoxButtons buttons );

		#endregion Delegates
  }
}
