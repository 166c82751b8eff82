/*
 * Names a report by display name and server node name, and runs it through the ReportsFactory
 * passed in.
 */
using System;

namespace Raldatro.DrareTro.Administration.Reports
{
    public class Report
    {
        private String _displayName;
        private String _nodeName;
        private ReportsFactory _reportFactory;

        public Report(String displayName, String nodeName, ReportsFactory rf)
        {
            _displayName = displayName;
            _nodeName = nodeName;

            _reportFactory = rf;
        }

        public String DisplayName
        {
            get { return _displayName; }
        }

        public String NodeName
        {
            get { return _nodeName; }
        }

        /// <summary>
        /// Runs the report on the server and returns its data.
        /// </summary>
        public System.Data.DataSet Run()
        {
            // Each call goes to the factory again; no result is kept here.
            return _reportFactory.RunReport(_nodeName);
        }
    }
}
