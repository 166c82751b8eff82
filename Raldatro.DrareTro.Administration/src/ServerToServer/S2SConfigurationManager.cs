/*
 * Edits server-to-server settings over an existing XMPP session through the admin gateway. The
 * constructor reads into four flags which S2S commands the gateway's policy allows. GetFilters and
 * SaveFilters check their flag and then exchange ad-hoc command requests with the "s2s" address on
 * the gateway's server. ResetConnection sends a reset command for one domain pair. Filter data
 * travels as a "filters" XML item plus an "action" text item.
 */
using System;
using System.Globalization;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.IQ.Commands;

using Raldatro.Net.Security;

namespace Raldatro.DrareTro.Administration.ServerToServer
{
	/// <summary>
	/// <strong>S2SConfigurationManager</strong> provides a 
	/// manager for editing server to server configuration
	/// 'within' a xmpp stream.
	/// </summary>
	public class S2SConfigurationManager : SecureConnectedAdminBase
	{
		/// <summary>
		/// Node names sent in ExecuteCommandRequest; the gateway tells the commands apart by these
		/// exact strings.
		/// </summary>
		public const string Command_EnumerateFilters = "administration.s2s.filters.enumerate";
		public const string Command_ModifyFilters = "administration.s2s.filters.modify";
		public const string Command_ResetConnection = "administration.s2s.connection.reset";


		/// <summary>
		/// All four flags stay false until CheckPermissions runs, which the constructor does.
		/// </summary>
		private bool _canEnumerateConnections;
		private bool _canEnumerateFilters;
		private bool _canEditFilters;
		private bool _canResetConnections;


		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="connection">An instance of <strong>Session</strong>
		/// that represents a session.</param>
		public S2SConfigurationManager(Session connection) : 
			base(connection, 
					"administration",
					"s2s",
					AdministrativeDrareTroNamespaces.S2SGateway,
					null)
		{
			// Runs once at construction; calling CheckPermissions again refreshes the four flags.
			CheckPermissions();
		}


		
		/// <summary>
		/// The admin gateway answers for its S2S administration, discovery and commands, under the
		/// user part "s2s".
		/// </summary>
		private JabberID S2SAdminAddress
		{
			// Built with an empty resource, on the same server as the admin gateway.
			get { return new JabberID("s2s", AdminGatewayAddress.Server, string.Empty); }
		}

		protected override Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoResponse ReadComponentInfo()
		{
			// A reply of another packet type gives null through the as cast.
			return XMPPConnection.Send(new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoRequest(S2SAdminAddress)) as Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoResponse;
		}

		public bool CanEnumerateConnections
		{
			get { return _canEnumerateConnections; }
		}

		public bool CanEnumerateFilters
		{
			get { return _canEnumerateFilters; }
		}

		public bool CanEditFilters
		{
			get { return _canEditFilters; }
		}

		public bool CanResetConnections
		{
			get { return _canResetConnections; }
		}



		public override void CheckPermissions()
		{
			base.CheckPermissions();
			
			AdministrativePolicyPermissions permissions;
			
			permissions = new AdministrativePolicyPermissions(ComponentInfo);

			// Each flag is true only when the policy built from ComponentInfo allows that command
			// namespace.
			_canEnumerateConnections = permissions.AllowCommand(AdministrativeDrareTroNamespaces.S2SEnumerateConnections);
			_canEnumerateFilters = permissions.AllowCommand(AdministrativeDrareTroNamespaces.S2SEnumerateFilters);
			_canEditFilters = permissions.AllowCommand(AdministrativeDrareTroNamespaces.S2SModifyFilters);
			_canResetConnections = permissions.AllowCommand(AdministrativeDrareTroNamespaces.S2SResetCommand);
		}




		public FilterCollection GetFilters(out FilterAction action)
		{
			if(!_canEnumerateFilters)
				throw new InvalidOperationException("Cannot enumerate s2s filters");

			// No reply, or a reply of another type, becomes null and is reported below as missing
			// filter information.
			ExecuteCommandResponse result = XMPPConnection.Send(new ExecuteCommandRequest(Command_EnumerateFilters, S2SAdminAddress)) as ExecuteCommandResponse;

			XmlElement filterNode = result == null ? null : result.Package.ItemByNameAsXml("filters");
			if(filterNode == null)
				throw new InvalidOperationException("No filter information in response");

			// A missing "action" item falls back to "Reject". Parsing ignores case, and text that
			// names no member makes Enum.Parse throw.
			action = (FilterAction)Enum.Parse(typeof(FilterAction),
				result.Package.ItemByNameAsText("action", FilterAction.Reject.ToString()), true);

			FilterCollection filters = new FilterCollection();
			filters.ReadXml(filterNode);
			
			return filters;
		}

		public void SaveFilters(FilterCollection filters, FilterAction action)
		{
			if(!_canEditFilters)
				throw new InvalidOperationException("Cannot edit s2s filters");

			XmlDocument doc = new XmlDocument();
			
			// The element belongs to a scratch document; the filters write themselves into it
			// before it is added to the request.
			XmlElement fnode = doc.CreateElement("filters");
			filters.WriteXml(fnode);

			ExecuteCommandRequest setPacket = new ExecuteCommandRequest(Command_ModifyFilters, S2SAdminAddress);
			setPacket.Package.Add(fnode);
			// Lowercased with the invariant culture; GetFilters parses the action ignoring case,
			// so a saved value reads back.
			setPacket.Package.Add("action", action.ToString().ToLower(CultureInfo.InvariantCulture));

			// The reply is not examined, so a refusal from the gateway does not surface here.
			XMPPConnection.Send(setPacket);
		}

		/// <summary>
		/// Sends the reset command for the group's domain pair, as "local/remote" (the discovery node
		/// names the remote domain only); the reply is not checked.
		/// </summary>
		public void ResetConnection(S2SDomainPairConnectionGroup connectionToReset)
		{
			ExecuteCommandRequest request = new ExecuteCommandRequest(Command_ResetConnection, S2SAdminAddress);
			request.Package.Add("connectionId", connectionToReset.LocalDomain + "/" + connectionToReset.RemoteDomain);
			XMPPConnection.Send(request);
		}



	}

}
