using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Management
{
	#region GetComponentSettings command
	/// <summary>
	/// <para>
	/// The GetComponentSettings Command provides the ability 
	/// to retrieve the settings of the multi-user chat component.
	/// </para>
	/// </summary>
	public class GetComponentSettingsCommand : MultiUserChatCommand
	{
		#region Constructors

		/// <summary> 
		/// Instantiate a new GetComponentSettingsCommand
		/// </summary>
		/// <remarks>
		/// Does nothing
		/// </remarks>
		public GetComponentSettingsCommand(MultiUserChatGateway gw ) : base( gw )
		{
			//Do Nothing				
		}

		#endregion

		#region Properties

		/// <summary>
		/// Command name (not nodeid)
		/// </summary>
		public override string Name
		{
			// Display name only; the node name below is what identifies the command.
			get { return "Get Component Settings Command";}
		}

		/// <summary>
		/// Unique node name (NodeID) required by the adhoc command specification
		/// </summary>
		public override string NodeName  
		{
			// Node ID used to address this ad-hoc command; changing it breaks clients that call it
			// by this name.
			get { return "administration.configuration.getcomponent";}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Logic to create the adhoc command response
		/// </summary>
		public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
		{	
			// The command completes in one step, so the response is marked Completed immediately.
			ExecuteCommandResponse response = new ExecuteCommandResponse( p,CommandStatusAttributeEnum.Completed );

			// Only the ServiceMessages setting is returned.
			response.Package.Add("ServiceMessages", _mucGW.Configuration.ServiceMessages);

			return response;
		}
		#endregion
	}
	#endregion
}
