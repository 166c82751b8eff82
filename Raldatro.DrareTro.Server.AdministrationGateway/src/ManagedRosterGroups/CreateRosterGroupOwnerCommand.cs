/*
 * Admin command that adds an owner to a managed roster group, either a role or a single local
 * user. SecureProcessCommand checks the group ID and owner type, then hands off to CreateRoleOwner
 * or CreateUserOwner. Each helper checks ManagedRosterCache for an existing owner, optionally
 * auto-registers the accounts, inserts the owner row and then updates the cache. It also writes
 * its output fields into the response created by the caller. Errors are reported through
 * Server.HandleException: helpers return -1 and the command returns null instead of the response.
 * Callers need the "rostergroup_modify_owners" policy.
 */
using System;
using System.IO.Compression;
using System.Collections;
using System.Security.Cryptography;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Commands; 
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Caching;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
	[Traceable(TraceLevel.Medium)]
	public class CreateRosterGroupOwnerCommand : RosterGroupCommand
	{

		#region Constructors
		public CreateRosterGroupOwnerCommand( InProcessGatewayBase gw ) : base( gw )
		{
		}
		#endregion

		#region Overrides
		public override string Name
		{
			get { return "Create New Managed Roster Owner"; }
		}

		public override string NodeName 
		{
			get { return "administration.managedrostergroups.creategroupowner"; }
		}

		#region Discovery Methods
		public override Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoFeatures FeatureList(Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoRequest p, object state)
		{
			return new DiscoveryInfoFeatures();
		}
		public override Raldatro.DrareTro.Core.IQ.Disco.DiscoveryItems ItemsQuery(Raldatro.DrareTro.Core.IQ.Disco.DiscoveryItemsRequest p, object state)
		{
			return new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryItems();
		}		

		#endregion
		
		#region Process Command Methods
		public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
		{
			// The caller's socket domain selects the user manager and is the server part a user
			// owner must have.
			string domain = _sessionManager.GetDomain(p.SocketID);

			#region Input Validation
			// A missing item defaults to the empty string, so absent and empty IDs are both
			// rejected here.
			string groupid = p.Package.ItemByNameAsText("groupid",string.Empty);
			if( groupid.Equals(string.Empty) )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("Managed Roster ID is required",p));
				return null;
			}
			int intGroupID = 0;
			try
			{
				// int.Parse throws on non-numeric or out-of-range text, for example "12a" or
				// "99999999999", and both cases are reported as an invalid ID.
				intGroupID = int.Parse(groupid);
			}
			catch(Exception ex)
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("Managed Roster ID is invalid",p));
				return null;
			}
			// "0" and "-5" parse but are rejected, because group IDs start at 1.
			if(intGroupID < 1)
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("Managed Roster ID is invalid",p));
				return null;
			}

			// Lowercased once here, so "Role", "ROLE" and "role" all choose the role branch below.
			string grouptype = p.Package.ItemByNameAsText("grouptype",string.Empty).ToLower();
			if( grouptype.Equals(string.Empty) )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("Package Type is required",p));
				return null;
			}
			#endregion

			UserManager um = _sessionManager.GetUserManager( domain );
			int newOwnerID = 0;

			// Created before the branch and marked Completed so the helpers can add output fields
			// to its Package; it is only returned if the helper succeeds.
			ExecuteCommandResponse packet2ClientCommand = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.Completed);

			if(grouptype.ToLower() == "role")
			{
				string owningRole = p.Package.ItemByNameAsText("owningrole",string.Empty);
				if( owningRole.Equals(string.Empty) )
				{
					_sessionManager.Server.HandleException( new BadRequestPacketException("Role Name is required",p));
					return null;
				}
				
				newOwnerID = CreateRoleOwner( packet2ClientCommand, um, domain, intGroupID, owningRole, p);
			}
			else if( grouptype.ToLower() == "user")
			{
				DataSubmit definedUserInfo = null;
				// Only the first DataSubmit extension is used and any later ones are ignored.
				foreach (PacketExtension pe in p.Extensions)
				{
					if( pe is DataSubmit )
					{
						definedUserInfo = (DataSubmit) pe;
						break;
					}
				}
				if (definedUserInfo == null)
				{
					_sessionManager.Server.HandleException( new BadRequestPacketException("Data Submission Form Extension is required",p));
					return null;
				}
				
				newOwnerID = CreateUserOwner( packet2ClientCommand, definedUserInfo, um, domain, intGroupID, p);
			}
			else
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("Package Type is invalid",p));
				return null;
			}

			// -1 is the helpers' failure marker. The error has already gone through
			// HandleException, so null is returned instead of the half-filled response.
			if(newOwnerID == -1)
				return null;

			return packet2ClientCommand;
		}
		#endregion

		public override string PolicyName()
		{
			return "rostergroup_modify_owners";
		}
		#endregion

		#region Package Helpers
		/// <summary>
		/// Returns the new owner row ID, or -1 after reporting the error. Checks run in this order:
		/// role exists, name syntax, no existing owner in the cache, optional auto-registration,
		/// database insert, response field, cache update.
		/// </summary>
		private int CreateRoleOwner( ExecuteCommandResponse returnToClient, UserManager userManager, string domainName, int rosterGroupID, string roleName, Packet originalPacket)
		{
			if( !userManager.IsValidRole( roleName ) )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("The role specified does not exist",originalPacket ));
				return -1;
			}

			int newGroupOwnerID = 0;
            

			if( roleName == null )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("Role is required",originalPacket ));
				return -1;
			}
			if( roleName.Equals(string.Empty) )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("Role is required",originalPacket ));
				return -1;
			}

			// make sure this value isn't malformed with some strange characters it doesn't support
			if(!userManager.IsValidRoleName( roleName ))
			{
				_sessionManager.Server.HandleException( new JIDMalformedPacketException("Malformed Role Name",originalPacket ));
				return -1;
			}

			if( !userManager.IsValidRole( roleName ) )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("The role specified does not exist",originalPacket ));
				return -1;
			}

			// make sure the owning role doesn't already exist for the owners
			try
			{
				// The catch below turns an ArgumentOutOfRangeException from this lookup into an
				// "unknown roster" conflict.
				if( ManagedRosterCache.RosterHasOwnerRole(rosterGroupID, roleName) )
				{
					_sessionManager.Server.HandleException( new ConflictPacketException("Role Already Exists as an owner of the Managed Roster",originalPacket));
					return -1;
				}
			}
			catch(ArgumentOutOfRangeException aoore)
			{
				_sessionManager.Server.HandleException( new ConflictPacketException("Managed RosterID is unknown",originalPacket));
				return -1;
			}

			Raldatro.DrareTro.Server.ServerCore.Security.UserManagerConfig umc = _sessionManager.GetUserManagerConfig(domainName);
			// When AutoRegister is on, accounts for the role's members are created if needed
			// before the role becomes an owner.
			if(umc.AutoRegister)
			{
				userManager.CreateAllRoleUsersIfRequired(roleName,domainName,_sessionManager );
			}

			try
			{
				// A role owner row has an empty JID and the role name. A DuplicateKeyException
				// from the insert is reported as a conflict.
				newGroupOwnerID = Raldatro.DrareTro.Server.ServerCore.Data.ManagedGroups.CreateManagedGroupOwner(userManager.ManagedGroupOwnerRoleTypeId, rosterGroupID, string.Empty, roleName);
			}
			catch( Raldatro.DrareTro.Server.ServerCore.DataAccess.DuplicateKeyException dke)
			{
				_sessionManager.Server.HandleException( new ConflictPacketException("Role Owner Already Exists for Managed Roster",originalPacket));
				return -1;
			}
			
			
			returnToClient.Package.Add("groupownerid",newGroupOwnerID);

			// The cache is updated only after the insert succeeds, so a failed insert leaves the
			// cache unchanged.
			ManagedRosterCache.AddOwnerRoleToCache( roleName, domainName, rosterGroupID, _sessionManager );

			return newGroupOwnerID;
		}
		
		/// <summary>
		/// Returns the new owner row ID or -1. The user's JID comes from the submitted form and
		/// must belong to the caller's domain. The check compares the JID's server part with
		/// domainName as an exact, case-sensitive string match.
		/// </summary>
		private int CreateUserOwner( ExecuteCommandResponse returnToClient, DataSubmit submitForm, UserManager um, string domainName, int rosterGroupID, Packet originalPacket)
		{
			UserInformation ui = null;
			ui = um.ExtractUserInformation( submitForm );
			int newGroupOwnerID = 0;
			
			// ensure domain matches
			if(ui.JID.ServerJID.ToString().Equals( domainName ) )
			{
				// make sure this owner doesn't already exist inside the database
				if( ManagedRosterCache.RosterHasOwnerJID( rosterGroupID, ui.JID, false ) )
				{
					_sessionManager.Server.HandleException( new ConflictPacketException("Owner Already Exists for Managed Roster",originalPacket));
					return -1;
				}

				Raldatro.DrareTro.Server.ServerCore.Security.UserManagerConfig umc = _sessionManager.GetUserManagerConfig(domainName);
				if(umc.AutoRegister)
				{
					// After the domain check, ui.JID.Server names the caller's domain, so this is
					// the same domain's user manager.
					UserManager umServer = _sessionManager.GetUserManager( ui.JID.Server );
					umServer.CreateUserIfRequired(ui.JID.UserName, ui.JID.Server, _sessionManager );
				}

				try
				{
					// The bare JID is stored, without a resource, together with an empty role
					// name.
					newGroupOwnerID = Raldatro.DrareTro.Server.ServerCore.Data.ManagedGroups.CreateManagedGroupOwner(
						Constants.ManagedGroupOwnerType_InternalUser,
						rosterGroupID,
						ui.JID.BareJID.ToString(),
						string.Empty);
				}
				catch( Exception e )
				{
					// only exception possible if I miss the check earlier
					_sessionManager.Server.HandleException( new ConflictPacketException("Owner Already Exists for Managed Roster",originalPacket));
					return -1;
				}
				// Like the role path, the cache changes only after the row exists.
				ManagedRosterCache.AddOwnerJIDToCache( ui.JID, rosterGroupID, _sessionManager );
			}
			else
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException("The Owning JID must be a server local address",originalPacket));
				return -1;
			}
			
			// add the jid
			returnToClient.Package.Add("jid",ui.JID.ToString());
			// add the owner id
			returnToClient.Package.Add("groupownerid",newGroupOwnerID);
			// add the friendlyName to the output field 
			returnToClient.Package.Add("displayname",ui.FriendlyName);

			// add the shortValues
			if(ui.ShortKeyValues.Count > 0 )
			{
				string key, val;
				foreach(DictionaryEntry de in ui.ShortKeyValues)
				{
					key = Convert.ToString( de.Key );
					val = Convert.ToString( de.Value );

					Raldatro.DrareTro.Server.ServerCore.Data.ManagedGroups.CreateManagedGroupOwnerKeyShortValue(newGroupOwnerID, key, val);
				}
			}
			// add the longValues
			if(ui.LongKeyValues.Count > 0 )
			{
				string key, val;
				foreach(DictionaryEntry de in ui.LongKeyValues)
				{
					key = Convert.ToString( de.Key );
					val = Convert.ToString( de.Value );

					Raldatro.DrareTro.Server.ServerCore.Data.ManagedGroups.CreateManagedGroupOwnerKeyLongValue(newGroupOwnerID, key, val);
				}
			}
			return newGroupOwnerID;
		}
		#endregion
	}
}
