/*
 * Defines two server-to-server administration commands on a shared abstract base that adds nothing
 * to SecureCommand. Each declares the policy that guards it and implements SecureProcessCommand.
 * Resetting closes every socket the S2S socket manager returns for a domain pair. Modifying lists
 * replaces a domain's S2S filter collection and action, saves the configuration, and reapplies the
 * filters. Both build a COMPLETED response first and return it at the end.
 */
using System;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.AdministrationGateway.Reports;
using System.Collections;
using System.Threading;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ServerToServer
{
	public abstract class S2SCommand : SecureCommand
	{
		public S2SCommand(InProcessGatewayBase gw) : base(gw)
		{
		}
	}

	public class ResetConnectionCommand : S2SCommand
	{
		public ResetConnectionCommand(InProcessGatewayBase gw) : base(gw)
		{
		}

		public override string Name
		{
			get { return "Reset S2S Connection"; }
		}

		public override string PolicyName()
		{
			return "s2sconnections_reset";
		}

		public override string NodeName
		{
			get { return "administration.s2s.connection.reset"; }
		}

		public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
		{
			ExecuteCommandResponse resp = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.COMPLETED);

			// The connectionId must split on '/' into exactly two parts; for example
			// "a.example/b.example" gives the pair (a.example, b.example). A missing id becomes an
			// empty string, which splits into one part and is rejected, and so is "a/b/c".
			string[] connItems = p.Package.ItemByNameAsText("connectionId", String.Empty).Split(new char[] { '/' });
			if (connItems.Length != 2)
			{
				_sessionManager.Server.HandleException(new BadRequestPacketException("Invalid Connection Id", p));
				return null;
			}

			IEnumerable sockets = _sessionManager.Server.Gateways.S2SGateway.S2SSocketManager.GetSockets(new Raldatro.DrareTro.Administration.ServerToServer.S2SDomainPair(connItems[0], connItems[1]));
			// Calls TryClose on each matching socket. A pair with no sockets still completes, with
			// nothing closed.
			foreach (S2SXmppSocket s in sockets)
			{
				_sessionManager.Server.Gateways.S2SGateway.S2SSocketManager.TryClose(s);
			}

			return resp;
		}
	}

	public class ModifyListsCommand : S2SCommand
	{
		public ModifyListsCommand(InProcessGatewayBase gw) : base(gw)
		{
		}

		public override string Name
		{
			get { return "Modify S2S White/Black Lists"; }
		}

		public override string PolicyName()
		{
			return "s2sfilters_modify";
		}

		public override string NodeName
		{
			get { return "administration.s2s.filters.modify"; }
		}

		public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
		{
			ExecuteCommandResponse resp = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.COMPLETED);

			// Settings are read for the root domain of the addressed server, so the change lands
			// on that root domain's properties.
			DomainProperties domainProperties = _sessionManager.GetDomainProperties(_sessionManager.GetRootDomainName(p.To.Server));

			// Both items are required. Without either one, a bad-request exception is thrown and
			// nothing is changed.
			if (p.Package.Contains("filters") && p.Package.Contains("action"))
			{
				Raldatro.Net.Security.FilterCollection incomingFilterCollection = new Raldatro.Net.Security.FilterCollection();
				// The incoming filters are parsed into a separate collection before the live list
				// is touched.
				incomingFilterCollection.ReadXml(p.Package.ItemByNameAsXml("filters"));

				// A missing action falls back to the name of FilterAction's default value.
				string actionText = p.Package.ItemByNameAsText("action", default(Raldatro.Net.Security.FilterAction).ToString());
				try
				{
					// Parsing ignores case; an unrecognised action is rejected as a bad request
					// before the filters or the action are changed.
					domainProperties.S2SFilterAction = (Raldatro.Net.Security.FilterAction)Enum.Parse(typeof(Raldatro.Net.Security.FilterAction), actionText, true);
				}
				catch (ArgumentException)
				{
					throw new BadRequestPacketException("The action in the request was not recognised.", p, PacketExceptionActionTypeEnum.SendErrorAndLog);
				}

				// The writer lock makes the clear and the refill one step for other lock holders,
				// waiting without a time limit. The finally block releases it even if AddRange
				// throws.
				domainProperties.S2SFilters.Lock.AcquireWriterLock(Timeout.Infinite);
				try
				{
					domainProperties.S2SFilters.Clear();
					domainProperties.S2SFilters.AddRange(incomingFilterCollection);
				}
				finally
				{
					domainProperties.S2SFilters.Lock.ReleaseWriterLock();
				}

				// Saves the configuration, then has the S2S gateway apply the filters for the
				// addressed JID.
				this._sessionManager.WriteConfigurationToDisk();
				_sessionManager.Server.Gateways.S2SGateway.ApplyFilters(p.To);
			}
			else
			{
				throw new BadRequestPacketException("Either filters or action were missing in the request.", p, PacketExceptionActionTypeEnum.SendErrorAndLog);
			}

			return resp;
		}
	}
}
