/*
 * Shows exceptions to the user through Program.Toolkit's message dialog, always with the full
 * ex.ToString() text, prefixed by a caller's message or a default one.
 * HandleExceptionPromptToContinue asks a Yes/No question and reports the choice. OnThreadException
 * has the ThreadExceptionEventHandler signature and passes the exception to the default handler.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Raldatro.DrareTro.Server.Utilities.Install;


namespace Raldatro.DrareTro.Server.Utilities
{
	public class ErrorHandler
	{

		public static void HandleException(Exception ex)
		{
			HandleException(ex, null);
		}

		public static void HandleException(Exception ex, string friendlyError)
		{
			if(friendlyError == null)
				Program.Toolkit.ShowMessage("The following erorr occurred: " + ex.ToString());
			else
				Program.Toolkit.ShowMessage(friendlyError + ex.ToString());
		}

		private static string GetExceptionText(Exception ex)
		{
			return ex.ToString();
		}

		/// <summary>
		/// Returns true only when the user answers Yes; any other dialog result gives false.
		/// </summary>
		public static bool HandleExceptionPromptToContinue(Exception ex, string friendlyMessage)
		{
			if(Program.Toolkit.ShowMessage( 
				friendlyMessage + Environment.NewLine + Environment.NewLine + GetExceptionText(ex), 
				"Error Occurred",
				UserMessageOptions.YesNo, UserMessageSymbol.Question) == UserMessageResult.Yes)
			{
				return true;
			}
			else
				return false;
		}

		public static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			ErrorHandler.HandleException(e.Exception);
		}
	}
}
