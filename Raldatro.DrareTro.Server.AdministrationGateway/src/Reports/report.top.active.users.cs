/*
 * Runs the top-active-users report over a date range. Discovery returns a data form offering
 * either a relative range, chosen by a code from "1" to "6", or a fixed start and end date. The
 * submitted fields are read back by their var names. When relative dates are on, the range code
 * overrides the fixed dates. The final range goes to the data layer, and the dataset it returns is
 * put into the supplied response packet.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Reports
{
    /// <summary>
    /// Summary description for report.top.active.users.
    /// </summary>
    public class ReportTopActiveUsers : ReportCommand
    {
        #region Constructors

        public ReportTopActiveUsers(InProcessGatewayBase gw) : base(gw) { }

        #endregion

        public override string Name { get { return "Top Active Users"; } }
        public override string NodeName { get { return "report.top.active.users"; } }

        public override DatasetEnabledCommandResponse SecureProcessReportCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
        {
            //Initialize params
            DateTime dtStartDate = Constants.NullDateValue,
                    dtEndDate = DateTime.Now;
            String relDateRange=null;
            // Relative dates default to on. A request with no DataSubmit, or with no range code,
            // therefore keeps the start at the null-date constant and the end at the current time.
            bool bUseRelativeDate = true;

            //Look for the datasubmit packet
            if (p.Extensions.Contains(typeof(DataSubmit)))
            {
                //Get the submit
                DataSubmit sub = (DataSubmit)p.Extensions[typeof(DataSubmit)];

                //Get the parameters
                foreach (DataField field in sub.Fields)
                {
                    // Fields are matched by exact var name. Unrecognised fields are ignored, and a
                    // field that appears twice overwrites the earlier value.
                    if (field.Var.Equals(startDateVarName))
                    {
                        dtStartDate = Convert.ToDateTime(field.Value);
                    }

                    if (field.Var.Equals(endDateVarName))
                    {
                        dtEndDate = Convert.ToDateTime(field.Value);
                    }

                    if (field.Var.Equals(useRelativeDate))
                    {
                        bUseRelativeDate = BooleanField.GetBoolVal(Convert.ToString(field.Value));
                    }

                    if (field.Var.Equals(relativeDateRange))
                    {
                        relDateRange = Convert.ToString(field.Value);
                    }
                }
            }

            // With relative dates on, a known code replaces any fixed dates that were submitted;
            // an unknown or absent code leaves the values set above.
            if (bUseRelativeDate)
            {
                switch (relDateRange)
                {
                    // Runs from midnight today up to the current time.
                    case "1": // Today
                        dtEndDate = DateTime.Now;
                        dtStartDate = DateTime.Today;
                        break;

                    case "2": // Yesterday
                        // The whole previous day: for a request made at 15:00, the start is
                        // yesterday 00:00 and the end is today 00:00.
                        dtStartDate = DateTime.Today.AddDays(-1);
                        dtEndDate = DateTime.Today.AddDays(-1).AddHours(24);
                        break;

                    case "3": // Last Week
                        dtEndDate = DateTime.Now;
                        dtStartDate = DateTime.Today.AddDays(-7);
                        break;

                    case "4": // Last Two Weeks
                        dtEndDate = DateTime.Now;
                        dtStartDate = DateTime.Today.AddDays(-14);
                        break;

                    case "5": // Last Month
                        dtEndDate = DateTime.Now;
                        // Every relative start is midnight-based. On the 31st of a month that
                        // follows a shorter month, AddMonths clamps the start to that month's last
                        // day.
                        dtStartDate = DateTime.Today.AddMonths(-1);
                        break;

                    case "6": // Last Year
                        dtEndDate = DateTime.Now;
                        dtStartDate = DateTime.Today.AddYears(-1);
                        break;
                }
            }

            // The dataset from the data layer replaces whatever the incoming response packet held.
            responsePacket.Dataset = ServerCore.Data.Reports.ReadTopActiveUsers(dtStartDate, dtEndDate);

            return responsePacket;
        }

        public override PacketExtensions SecureProcessInfoExtensions(DiscoveryInfoRequest p)
        {
            //Make the data form
            DataForm reportParameters = new DataForm();

            // FIELD 1
            reportParameters.Fields.Add(new FixedField("Date Range Type"));
            // FIELD 2
            reportParameters.Fields.Add(new BooleanField("UseRelativeDate", useRelativeDate, true, true, "Use a relative date range rather than a fixed date range."));
            // FIELD 3
            reportParameters.Fields.Add(new FixedField("Relative Date Range"));
            // FIELD 4
            ListOptions lo = new ListOptions();
            // These codes must match the case labels in SecureProcessReportCommand; the text is
            // what the client displays.
            lo.Add("Today", "1");
            lo.Add("Yesterday", "2");
            lo.Add("Last Week", "3");
            lo.Add("Last Two Weeks", "4");
            lo.Add("Last Month", "5");
            lo.Add("Last Year", "6");

            // The default is the code for "Today", since only the submitted value codes reach the
            // switch.
            ListSingleField relativeDateRangeField = new ListSingleField("RelativeDateRange", relativeDateRange, false, "1", lo);
            relativeDateRangeField.Description = "Date ranges, relative to today, against which to run the report.";
            reportParameters.Fields.Add(relativeDateRangeField);
            // FIELD 5
            reportParameters.Fields.Add(new FixedField("Fixed Date Range"));
            // FIELD 6
            reportParameters.Fields.Add(new DateTimeField("StartDate", startDateVarName, false, DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0)), _startDateDescription));
            // FIELD 7
            reportParameters.Fields.Add(new DateTimeField("EndDate", endDateVarName, false, DateTime.Now, _endDateDescription));

            //Return the extensions
            return new PacketExtensions()
			{
				reportParameters
			};
        }

        /// <summary>
        /// Descriptions for the fixed start and end date fields. The start field's default is seven
        /// days before the moment the form is built.
        /// </summary>
        private String _startDateDescription = "The Start Date of the report";
        private String _endDateDescription = "The End Date of the report";

        public override string PolicyName()
        {
            return "reports_run";
        }

        public override string AssemblyName
        {
            get { return "StandardReports.dll"; }
        }

        public override string ClassName
        {
            get { return "Raldatro.Reports.TopActiveUsers"; }
        }
    }
}
