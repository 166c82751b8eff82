using System;
using System.Collections.Generic;
using System.IO;
using QUAREVIA.Framework.Core.ComponentsContract.Diagnostics.DataflowTracker;
using QUAREVIA.Framework.Interop.DotNetFrameworkContract;

namespace QUAREVIA.Options.OptionWindow.Service.Components
{
    #region INTERNAL CLASSES

    /// <summary>
    /// Dataflow tracker configurator of the option window.
    /// </summary>
    internal sealed class DataflowTrackerConfigurator : IDataflowTrackerConfigurator
    {
        #region CONSTANT, READONLY AND STATIC FIELDS

        /// <summary>
        /// List of all sections.
        /// </summary>
        private static readonly IList<DataflowSection> _sections;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Static constructor.
        /// </summary>
        static DataflowTrackerConfigurator()
        {
            // The section list is filled once in the static constructor and only read afterwards;
            // a new section must be added here and also handled in GetSectionProcessors, or asking
            // for its processors throws.
            _sections = new List<DataflowSection>();
            _sections.Add(DataflowSection.OptionWindowComputeAndMarketDataParsing);
        }

        #endregion

        #region IDataflowTrackerConfigurator MEMBERS

        /// <summary>
        /// @copydoc IDataflowTrackerConfigurator::GetSections
        /// </summary>
        IList<DataflowSection> IDataflowTrackerConfigurator.GetSections()
        {
            // A copy is returned so that a caller who edits the list cannot change the shared
            // static list seen by later callers.
            return new List<DataflowSection>(_sections);
        }

        /// <summary>
        /// @copydoc IDataflowTrackerConfigurator::GetSectionProcessors
        /// </summary>
        IList<IDataflowProcessor> IDataflowTrackerConfigurator.GetSectionProcessors(DataflowSection section)
        {
            if (section == DataflowSection.OptionWindowComputeAndMarketDataParsing)
            {
                // A new processor is built on each call, so each caller gets its own instance
                // pointed at the same log file.
                return new List<IDataflowProcessor>
                {
                    new OptionWindowModelCommodityApplyingProcessor(getLogFilePath("TimingsOptionWindowModelCommodityApplying.log"))
                };
            }

            // Any section other than the one listed above is rejected, which keeps this method in
            // step with the list from GetSections.
            throw new ArgumentOutOfRangeException("section", String.Format("Unexpected value of a section: {0}.", section));
        }

        #endregion

        #region IMPLEMENTATION

        /// <summary>
        /// Gets the full path to the log file specified by filename.
        /// </summary>
        /// <param name="fileName">Name of the file to get the path for.</param>
        /// <returns>Full path to the file specified by fileName in the log directory.</returns>
        private static String getLogFilePath(String fileName)
        {
            // The log file lands in the domain log directory; Path.Combine adds the separator, so
            // the file name must not start with one.
            return Path.Combine(DomainEnvironment.LogDirectory, fileName);
        }

        #endregion
    }
    #endregion
}
