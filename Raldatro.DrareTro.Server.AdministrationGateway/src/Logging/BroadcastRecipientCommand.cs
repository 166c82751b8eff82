/*
 * Answers the logging history request that lists the recipients of a broadcast. It reads the
 * PacketAuditID item from the request package, loads the matching recipients from PacketLogging as
 * a dataset, and returns them in the response it was given. Callers must hold the reports_run
 * policy.
 */
using System;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Logging
{
	public class BroadcastRecipientCommand : LoggingCommand
	{
		public BroadcastRecipientCommand( InProcessGatewayBase gw) : base(gw)
		{

		}
		public override DatasetEnabledCommandResponse SecureProcessLoggingCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
		{
			// -1 is both the default for a missing item and the rejection value. An absent
			// PacketAuditID and an explicit -1 therefore both end in the ArgumentException below.
			int auditID = p.Package.ItemByNameAsInt32("PacketAuditID", -1);
			if (auditID == -1)
			{
				throw new ArgumentException();
			}

			responsePacket.Dataset = PacketLogging.ReadBroadcastRecipients(auditID);


			return responsePacket;
		}

		public override String PolicyName()
		{
			return "reports_run";
		}

		public override String Name
		{
			get
			{
				return "Broadcast Recipients";
			}
		}

		public override String NodeName
		{
			get
			{
				return "administration.logging.history.getbroadcastrecipients";
			}
		}
	}
}
