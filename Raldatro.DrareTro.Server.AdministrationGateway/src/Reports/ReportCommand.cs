using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.Trace;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Reports {
    #region Report Command

    /// <summary>
    /// Base class for reports. The reply names the assembly and class of the concrete report so
    /// that the admin library can load it and produce the output.
    /// </summary>
    public abstract class ReportCommand : SecureCommand {

        public const string useRelativeDate = "useRelativeDate";
        public const string startDateVarName = "startDate";
        public const string endDateVarName = "endDate";
        public const string relativeDateRange = "relativeDateRange";
        public abstract string AssemblyName { get; }
        public abstract string ClassName { get; }

        public ReportCommand(InProcessGatewayBase gw)
            : base(gw) { }

        /// <summary>
        /// This is the implementation that a report which is deriving from it's base
        /// report implements.  It has it's response pre-populated with the standard
        /// fields.  For example, in the TopInactiveUsers report the response has already
        /// been pre-populated to tell the calling admin library the name and class of the
        /// report, and it is up to that library to load the concrete implementation of
        /// that report and have it produce its output.
        /// </summary>
        public abstract DatasetEnabledCommandResponse SecureProcessReportCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket);

        /// <summary>
        /// Builds a completed response that already carries the report assembly and class names,
        /// then hands it to the derived report to fill in.
        /// </summary>
        public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p) {
            DatasetEnabledCommandResponse drp = new DatasetEnabledCommandResponse(this.NodeName, p.From, p.To, Raldatro.DrareTro.Core.IQ.Commands.CommandStatusAttributeEnum.completed);
            drp.Package.Add("ConcreteReportAssemblyName", AssemblyName);
            drp.Package.Add("ConcreteReportFullClassName", ClassName);
            return SecureProcessReportCommand(p, drp);
        }
    }

    #endregion
}
