/*
 * Abstracts the user interface used by the utilities: a toolkit is initialized, run, pumped with
 * DoEvents, asked to show message boxes built from the option and symbol enums below, and asked to
 * show or end a wait indicator.
 */
using System.ServiceProcess;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities
{
    public enum UserMessageOptions
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5
    }

    /// <summary>
    /// None is 0 and OK is 1, so the later members count on from 2 (Cancel) to 7 (No).
    /// </summary>
    public enum UserMessageResult
    {
	None,
        OK = 1,
	Cancel,
	Abort,
	Retry,
	Ignore,
	Yes,
	No
    }

    /// <summary>
    /// Aliases share one value, so Error, Hand and Stop (or Warning and Exclamation) cannot be told
    /// apart once stored.
    /// </summary>
    public enum UserMessageSymbol
    {
	None = 0,
	Error = 0x10,
        Hand = 0x10,
	Stop = 0x10,
	Question = 0x20,
	Exclamation = 0x30,
	Warning = 0x30,
	Information = 0x40,
	Asterisk = 0x40
    }

    public interface IInterfaceToolkit {
        bool Initialize();

        void Run();

        void DoEvents();

        UserMessageResult ShowMessage(string text);

        UserMessageResult ShowMessage(string text, string caption);

        UserMessageResult ShowMessage(string text, string caption, UserMessageOptions options);

	UserMessageResult ShowMessage(string text, string caption, UserMessageOptions options, UserMessageSymbol symbol);

        void StartWait(string message);

        void EndWait();
    }
}
