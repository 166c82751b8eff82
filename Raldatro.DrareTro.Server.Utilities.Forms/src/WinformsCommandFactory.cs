using Raldatro.DrareTro.Server.Utilities.Commands;

namespace Raldatro.DrareTro.Server.Utilities.Forms
{
	/// <summary>
	/// Makes the WinForms dialogs the commands ask for.
	/// </summary>
	public class WinformsCommandFactory : ICommandFactory
	{
		private static readonly WinformsCommandFactory _instance = new WinformsCommandFactory();

		public static WinformsCommandFactory Instance
		{
			get { return _instance; }
		}

		public ILoginDialog CreateLoginDialog()
		{
			return new LoginDialog();
		}
	}
}
