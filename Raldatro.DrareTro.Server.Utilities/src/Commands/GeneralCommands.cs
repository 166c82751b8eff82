/*
 * Interfaces for a modal dialog that returns a user choice, a login dialog with editable
 * credentials, and a factory that creates login dialogs.
 */
namespace Raldatro.DrareTro.Server.Utilities.Commands {
    public interface IDialog {
	UserMessageResult ShowDialog();
    }

    public interface ILoginDialog : IDialog {
	string Username {
	    get;
	    set;
	}

	string Password {
	    get;
	    set;
	}
    }

    public interface ICommandFactory {
	ILoginDialog CreateLoginDialog();
    }
}
