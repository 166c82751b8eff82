using System;

using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
    /// <summary>
    /// This command is used when an administrator wants to create a new
    /// managed roster group.
    /// </summary>
    [Traceable(TraceLevel.INFORMATION)]
    public class CreateRosterGroupCommand : RosterGroupCommand
    {
        /// <summary>
        /// This is the constructor for the command.
        /// </summary>
        /// <param name="gw">The gateway that the command belongs to.</param>
        public CreateRosterGroupCommand(InProcessGatewayBase gw)
            :
            base(gw)
        {
        }


        /// <summary>
        /// The current name for the command.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Create New Managed Roster Group";
            }
        }

        /// <summary>
        /// The command node name for this command.
        /// </summary>
        public override string NodeName
        {
            get
            {
                return "administration.managedrostergroups.create";
            }
        }

        /// <summary>
        /// This is a standard command overload that returns the set of features
        /// supported by the command.  There are no features to report, so it
        /// returns an empty DiscoveryInfoFeatures object.
        /// </summary>
        /// <param name="p">The DiscoveryInfoRequest Packet.</param>
        /// <param name="state">Any state information sent to the command.</param>
        /// <returns>A DiscoveryInfoFeatures object.</returns>
        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
        {
            return new DiscoveryInfoFeatures();
        }

        /// <summary>
        /// This is a standard command overload.  This command does not provide
        /// a set of items, so it returns an empty DiscoveryItems object.
        /// </summary>
        /// <param name="p">The DiscoveryItemsRequest Packet.</param>
        /// <param name="state">Any state information sent to the command handler.</param>
        /// <returns>A DiscoveryItems object.  This is always empty, 
        /// since this command does not provide a list of child items.</returns>
        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
        {
            return new DiscoveryItems();
        }


        /// <summary>
        /// Processes the command after identification and authentication.
        /// </summary>
        /// <param name="p">The incoming request packet.</param>
        /// <returns>An Execute Command response with any results.</returns>
        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            // An absent jid parses from an empty string, which the IsEmpty check below rejects.
            JabberID jid = JabberID.Parse(p.Package.ItemByNameAsText("jid", string.Empty));
            string displayname = p.Package.ItemByNameAsText("displayname", string.Empty);
            string description = p.Package.ItemByNameAsText("description", string.Empty);
            // Broadcast defaults to on while the offline and prioritized variants default to off
            // when the client omits them.
            bool broadcast = p.Package.ItemByNameAsBoolean("broadcast", true);
            bool broadcastoffline = p.Package.ItemByNameAsBoolean("broadcast-offline", false);
            bool broadcastprioritized = p.Package.ItemByNameAsBoolean("broadcast-prioritized", false);
            // The group domain comes from the calling connection, not from the jid's server part.
            string domain = _sessionManager.GetDomain(p.SocketID);

            if (jid.IsEmpty)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Name is required",p));
                return null;
            }

            // A group address must be a bare jid; one with a resource is rejected.
            if (jid.HasResource)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Name may not have a resource", p));
                return null;

            }

            // Without a node the jid would be just a domain, so a node is required.
            if (!jid.HasNode)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Name must have a node", p));
                return null;
            }


            // The null test is extra to the empty-string default and also covers a null return
            // from the package.
            if ((displayname == null) || displayname.Equals(string.Empty) )
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("The Managed Roster must have a valid display name", p));
                return null;
            }

            
            // The jid must be free of both users and other groups; a clash is a conflict rather
            // than a bad request, and the persist action keeps the connection open.
            if (JabberIDs.DoesJIDExist(jid.ToString()))
            {
                _sessionManager.Server.HandleException(new ConflictPacketException("The roster name specified is already in use by a user or another group on this domain.", p, PacketExceptionActionTypeEnum.persist));
                return null;
            }
            // Stays zero unless the group is created.
            int groupid = 0;
            try
            {
                // The group is written to the store first so its generated id can key the cache
                // entry.
                groupid = ManagedGroups.CreateManagedGroup(jid.ToString(), displayname, domain,description, broadcast, broadcastoffline,broadcastprioritized);

                
                // If caching fails after the store call succeeded, the group exists in storage but
                // the client receives an error.
                ServerCore.ManagedRosters.ManagedRosterCache.AddNewEmptyRosterIDToCache(groupid,jid,displayname,broadcast,broadcastoffline,broadcastprioritized,this._sessionManager);
                

            }
            catch (Exception ex)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster was not created: " + ex.Message, p));
                return null;
            }

            ExecuteCommandResponse ecr = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
            // The new group id is returned so the client can refer to the group in later commands.
            ecr.Package.Add("groupid",groupid.ToString());


            return ecr;
        }

        /// <summary>
        /// Retrieves the name of the security policy for this command.
        /// </summary>
        /// <returns>The name of a security policy for this command.</returns>
        public override string PolicyName()
        {
            return "rostergroup_create";
        }

    }
}
