/*
 * Returns a shallow dataset for one managed roster group. The caller names the group either by
 * numeric "groupid" or by "groupjid", and must supply exactly one of the two. A JID is turned into
 * the numeric ID through a ManagedGroups lookup that reads ManagedGroupID from the first row. The
 * ID is then handed to RosterUtilities.ResolveManagedRosterGroupShallow, and the dataset is
 * wrapped in a completed command response. Every failure reports a BadRequest through the server's
 * exception handling and returns null in place of a response. The command advertises no disco
 * features or items and is governed by the "rostergroup_enumerate" policy.
 */
using System;
using System.Data;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
	[Traceable(TraceLevel.High)]
	public class EnumerateRosterGroupCommand : RosterGroupCommand
	{
		public EnumerateRosterGroupCommand( InProcessGatewayBase gw ) : base( gw )		{
		}

		#region ICommandProcessor Members
		public override string Name
		{
            get { return "Enumerate Managed Roster Group"; }
		}
		
		public override string NodeName
		{
			get
			{                
                return "administration.managedrostergroups.enumeratesinglegroup";
			}
		}
		
		public override DiscoveryInfoFeatures FeatureList( DiscoveryInfoRequest p, object state)
		{
			return new DiscoveryInfoFeatures();
		}

		public override DiscoveryItems ItemsQuery( DiscoveryItemsRequest p, object state )
		{
			return new DiscoveryItems();
		}

		public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand( 
			DatasetEnabledCommandRequest p )
		{
			// A missing field reads as an empty string, and the checks below rely on that to tell
			// a field that is absent from one that was supplied.
			string r_groupId = p.Package.ItemByNameAsText( "groupid", string.Empty);
            string r_groupjid = p.Package.ItemByNameAsText("groupjid", string.Empty);

            // When neither identifier is given, the group cannot be located.
            if (r_groupId.Equals(String.Empty) && r_groupjid.Equals(String.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Group ID or Managed Group JID is required", p));
                return null;
            }

            // When both identifiers are given, the request is refused instead of one being
            // preferred, which keeps the two from pointing at different groups.
            if (!r_groupId.Equals(String.Empty) && !r_groupjid.Equals(String.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Group ID and Managed Group JID may not both be submitted", p));
                return null;
            }

            // The 0 is only an initial value: each branch below either sets groupId or returns.
            int groupId = 0;
            JabberID groupjid;
            DataSet groupdataset;

            if (r_groupjid.Equals(String.Empty))
            {
                try
                {
                    // int.Parse accepts "42" as 42 but throws on "42x" or on a value outside the
                    // int range, and both cases are reported as an invalid ID.
                    groupId = int.Parse(r_groupId);
                }
                catch (Exception)
                {
                    _sessionManager.Server.HandleException( new BadRequestPacketException( "Managed GroupID is invalid", p ));
                    return null;
                }
            }
            else
            {
                try
                {
                    // A malformed JID, a failed lookup and a failed conversion all land in the
                    // catch below and are reported the same way, as an invalid JID.
                    groupjid = JabberID.Parse(r_groupjid);

                    //go find the groupID that corresponds with groupjid.

                    groupdataset = Raldatro.DrareTro.Server.ServerCore.Data.ManagedGroups.ReadManagedGroupByManagedGroupJID( groupjid.ToString() );
                    // An empty result, whether it has no table or a table with no rows, means that
                    // no group has this JID.
                    if (groupdataset.Tables.Count == 0)
                    {
                        _sessionManager.Server.HandleException(new BadRequestPacketException("Unknown Group JID", p));
                        return null;
                    }
                    if( groupdataset.Tables[0].Rows.Count  == 0 )
                    {
                        _sessionManager.Server.HandleException(new BadRequestPacketException("Unknown Group JID", p));
                        return null;
                    }

                    // Only the first matching row is read; a ManagedGroupID value that cannot be
                    // converted throws into the catch below.
                    groupId = Convert.ToInt32(groupdataset.Tables[0].Rows[0]["ManagedGroupID"]);

                }
                catch (Exception)
                {
                    _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Group JID is invalid", p));
                    return null;
                }
            }
						
			DataSet ds;
			DatasetEnabledCommandResponse response;

			try
			{
                // Any exception raised while resolving the group, for example for an ID that
                // parses but matches nothing in the data, is reported with its message appended.
                ds = RosterUtilities.ResolveManagedRosterGroupShallow(groupId);
				response = new DatasetEnabledCommandResponse( NodeName, p.From, p.To, CommandStatusAttributeEnum.completed, ds );
                return response;	
			}
			catch (Exception ex)
			{
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster was not enumerated: " + ex.Message, p));
                return null;
			}
		}

		/// <summary>
		/// The policy name is the key that governs who may run this command.
		/// </summary>
		public override string PolicyName()
		{
			return "rostergroup_enumerate";
		}
		#endregion
    }
}
