using System;
using System.Collections;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.ServerCore.AdHocCommands
{
	/// <summary>
	/// This class extends the functionality of the AdHocCommands object to allow for 
	/// easy nesting.  This is a bit of a synthesized object, as it doesn't really
	/// apply to a JID.  This is just a container for other AdHocCommand objects.
	/// </summary>
	[Traceable(TraceLevel.Medium)]
	public class MasterCommand : AdHocCommand
	{
		/// <summary>
		/// Cached runtime type, so trace output names the actual subclass.
		/// </summary>
		private Type _myType;
		/// <summary>
		/// Sub-commands are keyed first by JID user name (empty when none) and then by command
		/// NodeName.
		/// </summary>
		private AdHocCommandHashTable _subCommands = new AdHocCommandHashTable();
		/// <summary>
		/// Instance constructor
		/// </summary>
		public MasterCommand( Gateways.InProcessGatewayBase gw ) : base(gw)
		{
			this._myType = this.GetType();
		}


		/// <summary>
		/// Returns a reference to the list of SubCommands for the MasterCommand object.  This
		/// collection is instance-specific and separate from the list of commands that are
		/// just registered with the MasterCommand.  However, commands can also be added to
		/// this collection.
		///
		/// The list of commands can also further be categorized by JID Node Name.  Adding
		/// commands with a JID Node Name is optional, however, if you choose to add a command
		/// with a JID Node Name, then when DrareTro identifies a ad-hoc command request for
		/// that JID, it will select only from the list of commands that match that specific
		/// JID Node, then select the second level of commands by the command's NodeName property.
		/// </summary>
		public AdHocCommandHashTable SubCommands
		{
			get
			{
				return this._subCommands;
			}
		}

		/// <summary>
		/// This public method adds a command to the SubCommands collection that doesn't
		/// have a JIDNode.
		/// </summary>
		/// <param name="cmd">The ad-ho command to add to the MasterCommand list.</param>
		public void AddCommand(AdHocCommand cmd)
		{
			// The duplicate check and the Add run under one lock, so two threads cannot both add
			// the same node.
			lock( this._subCommands.SyncRoot )
			{
				// A command without a JID node is stored under the empty user name, so duplicates
				// are checked there.
				if( this._subCommands.Contains( string.Empty, cmd ) )
				{
					throw new ArgumentException( string.Format( "Duplicate Node Name on Command '{0}'", cmd.NodeName ) );
				}
				this._subCommands.Add( cmd );
			}
		}

		/// <summary>
		/// This public method adds a command to the SubCommands collection along with the associated
		/// jidNodeName.
		/// </summary>
		/// <param name="jidNodeName">This is the specific JID for this command.  Only the JID Username is applicable (left portion of the @ symbol)</param>
		/// <param name="cmd">The ad-ho command to add to the MasterCommand list.</param>
		public void AddCommand(string jidNodeName, AdHocCommand cmd)
		{
			lock( this._subCommands.SyncRoot )
			{
				// Duplicates are per JID node: the same NodeName may be registered under different
				// jidNodeName values.
				if( this._subCommands.Contains( jidNodeName, cmd ) )
				{
					throw new ArgumentException( string.Format( "Duplicate Node Name on Command '{0}'", cmd.NodeName ) );
				}
				this._subCommands.Add( jidNodeName, cmd );
			}
		}

		#region base commandhandler overrides
		/// <summary>
		/// AdHocCommand implementation of CommandHandler.FeatureList
		/// </summary>
		/// <param name="p">Original discco info request packet that needs acknowledgement.</param>
		/// <param name="state">State object / security authenticator.</param>
		/// <returns>DiscoveryInfoFeatures for the incoming disco info packet.</returns>
		public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			// Unlike the other lookups, this check and the indexer run without the SyncRoot lock.
			if( this._subCommands.Contains( p.To.UserName, p.Node ) )
			{
				return this._subCommands[p.To.UserName, p.Node].FeatureList(p,state);
			}
			// An unmatched request gets an empty feature set rather than an error.
			return new DiscoveryInfoFeatures();
		}
		/// <summary>
		/// AdHocCommand implementation of CommandHandler.IdentityList
		/// </summary>
		/// <param name="p">Original disco info request packet that needs a response.</param>
		/// <param name="state">State object / security authenticator.</param>
		/// <returns>Populated set of identity information based on the Type and Name of the AdHocCommand object.</returns>
		public override DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			lock( this._subCommands.SyncRoot )
			{
				if( this._subCommands.Contains( p.To.UserName, p.Node ) )
				{
					return this._subCommands[p.To.UserName, p.Node].IdentityList(p,state);
				}
				else
				{
					// With no matching sub-command this container describes itself; its Name is
					// always empty.
					DiscoveryInfoIdentities ids = new DiscoveryInfoIdentities();
					DiscoveryInfoIdentity identity = new DiscoveryInfoIdentity(
						RegisteredDiscoCategories.Automation_CommandList, this.Name );
					ids.Add(identity);
					return ids;				
				}
			} // lock _subcommands.syncroot
		}

		/// <summary>
		/// AdHocCommand implementation of CommandHandler.ItemsQuery
		/// </summary>
		/// <param name="p">Original discovery items request packet that needs a response.</param>
		/// <param name="state">State object / secuirity authenticator.</param>
		/// <returns>A Populated list of sub commands registered with the master adhoc command.  Any Adhoc commands with a JIDNodeName specified will not be included in the list.</returns>
		public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			// This lookup runs unlocked; the enumeration below does take the lock.
			if( this._subCommands.Contains( p.To.UserName, p.Node ) )
			{
				return this._subCommands[p.To.UserName, p.Node].ItemsQuery(p,state);
			}
			else
			{
				DiscoveryItems items = new DiscoveryItems();
				// Items are listed only for the ad-hoc commands namespace node; any other
				// unmatched node returns an empty list.
				if (p.Node != null  &&  p.Node.Equals("http://jabber.org/protocol/commands"))
				{
					lock (this._subCommands.SyncRoot)
					{
						// Every entry is listed, including ones registered under a JID node name,
						// and each item is addressed to the request's own JID.
						foreach (DictionaryEntry de in this._subCommands)
						{
							AdHocCommand cmd = (AdHocCommand)de.Value;
							DiscoveryItem item = new DiscoveryItem(p.To,
								cmd.Name, cmd.NodeName);
							items.Add(item);
						}
					}
				}
				return items;
			}
		}

		/// <summary>
		/// Returns an empty string.  The master namespace
		/// "http://jabber.org/protocol/commands" ad-hoc commands are handled 
		/// through this namespace rather than by a prefix.  For purposes of 
		/// nesting or categorizing ad-hoc commands, use the MasterCommand type.
		///  Use this MasterCommand type to append specific ad-hoc commands to
		/// the default namespace.
		/// </summary>
		public override string JIDPrefix
		{
			get
			{
				return string.Empty;
			}
		}
		



		/// <summary>
		/// This overridden method returns an empty string.  The MasterCommand does not direct
		/// name as it is a namespace with a collection of specific named commands.
		/// </summary>
		public override string Name
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// This overridden public property returns the ad-hoc command name "http://jabber.org/protocol/commands"
		/// which is the namespace for ad-hoc commands.
		/// </summary>
		public override string NodeName
		{
			get
			{
				return "http://jabber.org/protocol/commands";
			}
		}

		/// <summary>
		/// AdHocCommand implementation of CommandHandler.ProcessCommand
		/// </summary>
		/// <param name="p">Incoming request.</param>
		/// <returns>ExecuteCommandResponse.</returns>
		/// <exception>ItemNotFoundPacketException if no sub-command handles the request.</exception>
		public override ExecuteCommandResponse ProcessCommand(ExecuteCommandRequest p)
		{
			// The sub-command is looked up under the lock but run outside it, so a slow command
			// does not block other lookups or registrations.
			AdHocCommand cmd = null;
			lock( this._subCommands.SyncRoot )
			{
				if( this._subCommands.Contains( p.To.UserName, p.Node ) )
				{
					cmd = this._subCommands[p.To.UserName, p.Node];
				}
			} // lock _subcommands
			if( cmd != null )
			{
				return cmd.ProcessCommand(p);
			}
			else
			{
				#region  Trace Point
				// An unmatched node is traced and answered with an item-not-found packet error.
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceWarning("Ad-Hoc Command", this._myType,
						"Received unknown Ad-Hoc command request for Node {0}", p.Node);
				}
				#endregion
				throw new ItemNotFoundPacketException("The specified command does not exist",
					p, PacketExceptionActionTypeEnum.error );
			}
		}

		/// <summary>
		/// AdHocCommand implementation of CommandHandler.ProcessDatasetEnabledCommand
		/// </summary>
		/// <param name="P">Incoming request.</param>
		/// <returns>The response of the sub-command that handles the request.</returns>
		public override DatasetEnabledCommandResponse ProcessDatasetEnabledCommand(DatasetEnabledCommandRequest P)
		{
			AdHocCommand cmd = null;
			lock( this._subCommands.SyncRoot )
			{
				if( this._subCommands.Contains( P.To.UserName, P.Node ) )
				{
					cmd = this._subCommands[P.To.UserName, P.Node];
				}
			} // lock _subcommands
			if( cmd != null )
			{
				return cmd.ProcessDatasetEnabledCommand(P);
			}
			else
			{
				#region  Trace Point
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceWarning("Ad-Hoc Command", this._myType,
						"Received unknown Ad-Hoc command request for Node {0}", P.Node);
				}
				#endregion
				throw new ItemNotFoundPacketException("The specified command does not exist",
					P, PacketExceptionActionTypeEnum.error );
			}
		}
		/// <summary>
		/// AdHocCommand Implementation of CommandHandler.CanHandleNode
		/// </summary>
		/// <param name="nodeName">A node / Ad-Hoc command to check for a handler for.</param>
		/// <returns>True if this command or one of its sub-commands handles the node.</returns>
		public override bool CanHandleNode(string nodeName)
		{
			// Throws NullReferenceException when nodeName is null.
			if (nodeName.Equals(this.NodeName)) return true;

			lock( this._subCommands.SyncRoot )
			{
				// A nested MasterCommand answers through its own sub-commands, so the check is
				// recursive.
				foreach( AdHocCommand cmd in this._subCommands.Values )
				{
					if( cmd.CanHandleNode(nodeName) )
						return true;
				}
			} // lock _subcommands

			return false;
		}

		public override PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object state)
		{
			lock( this._subCommands.SyncRoot )
			{
				if( this._subCommands.Contains( p.To.UserName, p.Node ) )
				{
					return this._subCommands[p.To.UserName, p.Node].InfoExtensions(p,state);
				}
				else
				{
					// A null result means this container adds no extensions to the disco info
					// response.
					return null;
				}
			} // lock _subcommands
		}

		public override PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object state)
		{
			lock( this._subCommands.SyncRoot )
			{
				if( this._subCommands.Contains( p.To.UserName, p.Node ) )
				{
					return this._subCommands[p.To.UserName, p.Node].ItemsExtensions(p,state);
				}
				else
				{
					// A null result means this container adds no extensions to the disco items
					// response.
					return null;
				}
			} // lock _subcommands
		}

		#endregion // base command handler overrides

		#region host command overrides

		internal override void OnAfterResponseSent(ExecuteCommandRequest req, ExecuteCommandResponse resp)
		{
			AdHocCommand cmd = null;
			lock( this._subCommands.SyncRoot )
			{
				if( this._subCommands.Contains( req.To.UserName, req.Node ) )
				{
					cmd = this._subCommands[req.To.UserName, req.Node];
				}
			} // lock _subcommands
			// Unmatched requests are ignored here; no error is raised after a response has been
			// sent.
			if (cmd != null)
			{
				cmd.OnAfterResponseSent(req, resp);    
			}
		}

		#endregion // host command overrides
	}
}
