/*
 * Turns the checkpoint timestamps of one completed dataflow into a timing report written to the
 * configured log file. Process indexes the checkpoints by type, writes the start and finish times
 * in local time, then subtracts pairs of timestamps to get five durations and writes each one as
 * an aligned line, ending with a separator. If any expected checkpoint is missing, the lookup
 * throws and the exception is logged instead of propagating, so lines written before the failing
 * lookup stay in the file.
 */
using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Core.ComponentsContract.Diagnostics.DataflowTracker;
using QUAREVIA.Framework.Core.Components.Diagnostics.DataflowTracker.Processors;
using QUAREVIA.Framework.Core.Utility;

namespace QUAREVIA.Options.OptionWindow.Service.Components
{
    /// <summary>
    /// Option window model changes logging processor.
    /// </summary>
    public sealed class OptionWindowModelCommodityApplyingProcessor : IDataflowProcessor
    {
        #region CONSTANT, READONLY AND STATIC FIELDS

        /// <summary>
        /// Name of log file.
        /// </summary>
        private readonly string _fileName;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Creates the processor with the log file that every Process call writes to.
        /// </summary>
        public OptionWindowModelCommodityApplyingProcessor(string fileName)
        {
            // The file name is checked once here so that Process can use it without further
            // checks.
            _fileName = QUAREVIAUtils.EnsureArgumentNotNullOrEmpty(fileName, "fileName");
        }

        #endregion

        #region IDataflowProcessor MEMBERS

        /// <summary>
        /// @copydoc IDataflowProcessor::Process
        /// </summary>
        public void Process(Dataflow dataflow)
        {
            try
            {
                // Each later lookup by checkpoint type throws KeyNotFoundException if that
                // checkpoint is absent, which the catch below handles.
                var pairs = ProcessorUtil.ListOfUniquePairsToDictionary(dataflow.Checkpoints);
                var commodityApplyingStart = pairs[DataflowCheckpoint.OptionPanelModelCommodityApplying];
                // The format puts the month first, uses a 24-hour clock and adds milliseconds.
                var commodityApplyingStartStr = commodityApplyingStart.ToLocalTime().ToString("MM-dd-yyyy HH:mm:ss.fff");

                var stickToPanelFinish = pairs[DataflowCheckpoint.OptionPanelModelStickToPanelFinish];
                var stickToPanelFinishStr = stickToPanelFinish.ToLocalTime().ToString("MM-dd-yyyy HH:mm:ss.fff");

                ProcessorUtil.WriteLine(_fileName, String.Format("Start time:  {0}.", commodityApplyingStartStr));
                ProcessorUtil.WriteLine(_fileName, String.Format("Finish time: {0}.", stickToPanelFinishStr));
                // Separates the two timestamp lines from the duration lines.
                ProcessorUtil.WriteLine(_fileName, Environment.NewLine);
                // The total spans from the commodity applying checkpoint to the stick-to-panel
                // finish.
                var commodityApplyingTotalTime = pairs[DataflowCheckpoint.OptionPanelModelStickToPanelFinish] -
                                                 pairs[DataflowCheckpoint.OptionPanelModelCommodityApplying];
                // Measured from the same start as the total, so it is part of the total rather
                // than a separate stage.
                var symbolResolutionTime = pairs[DataflowCheckpoint.OptionPanelModelSymbolResolutionFinish] -
                                           pairs[DataflowCheckpoint.OptionPanelModelCommodityApplying];
                var monthsRequestRequestTime = pairs[DataflowCheckpoint.OptionPanelModelMonthsRequestFinish] -
                                               pairs[DataflowCheckpoint.OptionPanelModelMonthsRequestStart];
                var monthSymbolsRequestTime = pairs[DataflowCheckpoint.OptionPanelModelMonthSymbolsRequestFinish] -
                                              pairs[DataflowCheckpoint.OptionPanelModelMonthSymbolsRequestStart];
                // Ends at the same checkpoint as the total, so it covers the tail of the commodity
                // applying.
                var optionValueOutputCreationTime = pairs[DataflowCheckpoint.OptionPanelModelStickToPanelFinish] -
                                                    pairs[DataflowCheckpoint.OptionPanelModelOptionValueOutputCreationStart];

                // The {0,10} item right-aligns the value in ten characters, so a 4-character value
                // gets 6 leading spaces. The tab counts differ between labels so that the value
                // columns line up.
                ProcessorUtil.WriteLine(_fileName, String.Format("Commodity applying completed in\t\t\t{0,10}\tms.",
                    ProcessorUtil.ConvertTimeSpanToString(commodityApplyingTotalTime)));
                ProcessorUtil.WriteLine(_fileName, String.Format("Symbol resolution completed in\t\t\t{0,10}\tms.",
                    ProcessorUtil.ConvertTimeSpanToString(symbolResolutionTime)));
                ProcessorUtil.WriteLine(_fileName, String.Format("Months request completed in\t\t\t{0,10}\tms.",
                    ProcessorUtil.ConvertTimeSpanToString(monthsRequestRequestTime)));
                ProcessorUtil.WriteLine(_fileName, String.Format("Month symbols request completed in\t\t{0,10}\tms.",
                    ProcessorUtil.ConvertTimeSpanToString(monthSymbolsRequestTime)));
                ProcessorUtil.WriteLine(_fileName, String.Format("Option value outputs creation completed in\t{0,10}\tms.",
                    ProcessorUtil.ConvertTimeSpanToString(optionValueOutputCreationTime)));
                ProcessorUtil.WriteLine(_fileName, "===================================================================");
            }
            catch (KeyNotFoundException e)
            {
                // Logs the error and returns normally, so one incomplete dataflow does not stop
                // the processing of others.
                Log.Error(e, "[OptionWindowModelCommodityApplyingProcessor.Process] Dataflow doesn't " +
                             "contain some expected checkpoints.");
            }
        }

        #endregion
    }
}
