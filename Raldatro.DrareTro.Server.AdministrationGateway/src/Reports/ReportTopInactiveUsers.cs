/*
 * Runs the top inactive users report over a date range. Discovery info offers a data form with
 * start and end date fields, which default to the last seven days. On execution the ReportCommand
 * base has already filled the response with this class's AssemblyName and ClassName. This class
 * then reads any submitted startDate and endDate values and attaches the dataset returned by
 * Reports.ReadTopInActiveUsers.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using System;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Reports {

    #region Report Top Inactive Users

    public class ReportTopInactiveUsers : ReportCommand {

        public ReportTopInactiveUsers(InProcessGatewayBase gw)
            : base(gw) { }

        public override string Name {
            get { return "Top Inactive Users"; }
        }

        public override string NodeName {
            get { return "report.top.inactive.users"; }
        }

        public override DatasetEnabledCommandResponse SecureProcessReportCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket) {
            // With no submitted form, the range runs from Constants.NullDateValue up to the
            // current local time.
            DateTime startDate = Raldatro.DrareTro.Server.ServerCore.Constants.NullDateValue;
            DateTime endDate = DateTime.Now;

            if (p.Extensions.Contains(typeof(DataSubmit))) {
                DataSubmit submission = (Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit)p.Extensions[typeof(DataSubmit)];
                // Fields match by exact, case-sensitive var name. A repeated field overwrites the
                // earlier value, and a value Convert.ToDateTime cannot convert throws out of this
                // method.
                foreach (DataField field in submission.Fields) {
                    if (field.Var.Equals(startDateVarName)) {
                        startDate = Convert.ToDateTime(field.Value);
                    }
                    if (field.Var.Equals(endDateVarName)) {
                        endDate = Convert.ToDateTime(field.Value);
                    }
                }
            }

            responsePacket.Dataset = Raldatro.DrareTro.Server.ServerCore.Data.Reports.ReadTopInActiveUsers(startDate, endDate);

            return responsePacket;
        }

        public override PacketExtensions SecureProcessInfoExtensions(DiscoveryInfoRequest p) {
            DataForm df = new DataForm();
            df.Fields.Add(new FixedField("Report Date Range"));
            // The display labels differ from the var names. Only the var names (startDate,
            // endDate) are matched when the form is submitted. The default start is the moment the
            // form is built minus seven whole days.
            df.Fields.Add(new DateTimeField("StartDate", startDateVarName, false, DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0)), "The Start Date of the report"));
            df.Fields.Add(new DateTimeField("EndDate", endDateVarName, false, DateTime.Now, "The End Date of the report"));

            return new PacketExtensions() { df };
        }


        public override string PolicyName() { return "reports_run"; }

        /// <summary>
        /// The base class writes this value into the response as ConcreteReportAssemblyName,
        /// together with ClassName as ConcreteReportFullClassName.
        /// </summary>
        public override string AssemblyName {
            get { return "StandardReports.dll"; }
        }

        public override string ClassName {
            get { return "Raldatro.Reports.TopInactiveUsers"; }
        }
    }

    #endregion
}
