/*
 * Returns the stored dataset for one user in the caller's domain, looked up by the "username"
 * package item. A missing or empty name is reported as a bad request and null is returned. The
 * domain always comes from the caller's socket, so only users of that domain can be fetched.
 * Callers need the "users_enumerate" policy.
 */
using System;
using System.Data;
using System.Security.Cryptography;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.OfflineStorage;

using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Caching;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Users
{
	public class GetUserCommand : UserCommand
	{
		#region Internals

		#region Member Variables
		private Type _myType;
		#endregion
		#endregion

		#region Constructors
		public  GetUserCommand( InProcessGatewayBase gw ) : base( gw )
		{
			_myType = this.GetType();
		}
		#endregion

		#region Overrides
		public override string Name
		{
			get { return "Get User"; }
		}

		public override string NodeName 
		{
			get { return "administration.users.get"; }
		}

		public override string PolicyName()
		{
			return "users_enumerate";
		}

		public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand( DatasetEnabledCommandRequest p )
		{
			string userName = p.Package.ItemByNameAsText("username", string.Empty);
			if( userName.Equals(string.Empty) )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("A username must be specified", p, PacketExceptionActionTypeEnum.SendError));
				return null;
			}

			string domain = _sessionManager.GetDomain(p.SocketID);
			UserManager um = _sessionManager.GetUserManager( domain );
			// The JID is built with an empty resource, so the lookup is by user name and domain
			// only.
			DataSet ds = um.GetUserDataset( new JabberID( userName, domain, string.Empty ) );

			return new DatasetEnabledCommandResponse( p, CommandStatusAttributeEnum.Completed, ds );
		}
		#endregion
	}
}
