/*
 * Runs an ordered list of install steps as a wizard. Show walks the list by index: each
 * displayable step is prepared and shown with the previously shown step. The index then moves
 * forward on OK or back on Abort, and Cancel stops the run at once. Steps that are not displayable
 * are skipped in the direction of the last move, and moving past the last index ends the run as
 * Finished.
 */
using System;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.Utilities.Install
{
    public abstract class InstallPipeline : List<IInstallStep>
    {
        protected delegate void CancelEventHandler();
        protected event CancelEventHandler Cancel;

        /// <summary>
        /// Static wrappers around Program.Toolkit's wait indicator; callers pair ShowPleaseWait
        /// with HidePleaseWait.
        /// </summary>
        public static void ShowPleaseWait(string message)
        {

            Program.Toolkit.StartWait(message);
            
        }

        public static void HidePleaseWait()
        {
            Program.Toolkit.EndWait();
        }

        #region Protected Methods

        /// <summary>
        /// The index of the step currently being processed.
        /// </summary>
        protected int CurrentStepIndex
        {
            get { return _CurrentStepIndex; }
            set { _CurrentStepIndex = value; }
        }

        protected enum InstallPipelineResult
        {
            Canceled,
            Finished,
            AnError,
            InProgress,
        }

        /// <summary>
        /// Resets the run state, so the same pipeline can be shown again. An empty list returns
        /// Finished without showing anything, and any exception from a step is reported through
        /// ErrorHandler and returns AnError.
        /// </summary>
        protected InstallPipelineResult Show(InstallOptions options)
        {
            // Initialize the state variables.
            InstallPipelineResult result = InstallPipelineResult.InProgress;
            _IsFinished = false;
            _IsCanceled = false;
            _CurrentStepIndex = 0;

            // Don't process if there are no install steps.
            if (this.Count > 0)
            {
                try
                {
                    bool allowBack = true;

                    // Loop through each install step.
                    IInstallStep prevStep = null;
                    while (!_IsFinished && !_IsCanceled)
                    {
                        // Grab the current step and set it's state flags.
                        IInstallStep step = this[_CurrentStepIndex];
                        // IsFinished is true only on the last index, and the loop ends as Finished
                        // only after moving forward past such a step; IsBeginning is true only on
                        // index 0.
                        step.IsFinished = ((_CurrentStepIndex == this.Count - 1));
                        step.IsBeginning = (_CurrentStepIndex == 0);

                        if (step.GetIsDisplayable(options))
                        {
                            // The wait indicator wraps PreIntialize, and the finally block ends it
                            // even when that call throws.
                            step.StartWait();
                            try
                            {
                                step.PreIntialize(options);
                            }
                            finally
                            {
                                step.EndWait();
                            }
                         

                            // Display the step and get the result
                            switch (step.ShowDialog(prevStep))
                            {
                                case UserMessageResult.Cancel:
                                    _IsCanceled = true;
                                    result = InstallPipelineResult.Canceled;
                                    break;
                                // Any result other than Cancel or Abort counts as OK.
                                case UserMessageResult.OK:
                                default:
                                    step.FillContext(options);
                                    allowBack = true;
                                    _CurrentStepIndex++;
                                    if (step.IsFinished)
                                    {
                                        result = InstallPipelineResult.Finished;
                                        _IsFinished = true;
                                    }
                                    break;
                                // Abort is a step back: the step still saves its entries, and
                                // allowBack becomes false so that hidden steps are skipped
                                // backwards until a displayable one is reached. For example, with
                                // step 0 shown, step 1 hidden and step 2 shown, Abort on step 2
                                // moves to step 1, which is skipped back to step 0.
                                case UserMessageResult.Abort:
                                    allowBack = false;
                                    step.FillContext(options);
                                    _CurrentStepIndex--;
                                    break;
                            }

                            // Record the previous step to make a better
                            // decision about it's visibility next time through.
                            prevStep = step;
                        }
                        else
                        {
                            // A hidden last step still ends the run as Finished when moving
                            // forward.
                            if (allowBack)
                            {
                                _CurrentStepIndex++;
                                if (step.IsFinished)
                                {
                                    result = InstallPipelineResult.Finished;
                                    _IsFinished = true;
                                }
                            }
                            else
                            {
                                _CurrentStepIndex--;
                            }

                        }
                    }

                    // Hide the last displayed step.
                    if (prevStep != null)
                    {
                        prevStep.Hide();
                    }
                }
                catch (Exception ex)
                {
                    result = InstallPipelineResult.AnError;
                    ErrorHandler.HandleException(ex, "Unexpected error occurred.");
                }
            }
            else
            {
                result = InstallPipelineResult.Finished;
            }

            return result;
        }

        #endregion Protected Methods

        #region Private Members

        /// <summary>
        /// Reset at the start of every Show; _IsFinished and _IsCanceled end the step loop.
        /// </summary>
        private int _CurrentStepIndex;
        private bool _IsFinished;
        private bool _IsCanceled;
        #endregion Private Members

    }
}
