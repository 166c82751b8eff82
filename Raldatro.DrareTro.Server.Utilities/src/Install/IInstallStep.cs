using System.ServiceProcess;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using Raldatro.DrareTro.Server.Utilities.Install.Database;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Utilities.Install {
    /// <summary>
    /// One page of the install wizard. A pipeline moves through these pages in order.
    /// </summary>
    public interface IInstallStep {
	void PreIntialize(InstallOptions options);

	void PostIntialize();

        /// <summary>
        /// When this returns false, the page is skipped for the given options.
        /// </summary>
        bool GetIsDisplayable(InstallOptions options);

        /// <summary>
        /// Copies what the user entered on this page into the options.
        /// </summary>
        void FillContext(InstallOptions options);

        /// <summary>
        /// Returns whether the page's current input is valid enough to move on.
        /// </summary>
        bool ForceValidation();

        bool IsFinished {
            get;
            set;
        }

        bool IsBeginning {
            get;
            set;
        }

        /// <summary>
        /// Name of the dialog.
        /// </summary>
        string PrimaryHeading {
            get;
            set;
        }

        string SecondaryHeading {
            get;
            set;
        }

        void StartWait();

        void EndWait();

        /// <summary>
        /// Shows this dialog to the user.
        /// </summary>
        /// <returns>Indicates if the wizard should continue from here or if it should cancle doing the install.</returns>
        UserMessageResult ShowDialog(IInstallStep previousItem);

        /// <summary>
        /// Hides any currently displayed dialog.
        /// </summary>
        void Hide();
    }
}
