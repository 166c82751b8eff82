/*
 * Extends the pubsub set base with a node ID, carried as the node attribute on the custom child
 * element. Every constructor assigns a fresh GUID string, so a new packet has a non-empty ID until
 * it is replaced. GetProperties writes the attribute, SetProperties reads it back, and MatchesXML
 * also requires the attribute to be present.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// Summary description for PubsubIQSetPacketWithNodeBase.
	/// </summary>
	public abstract class PubsubIQSetPacketWithNodeBase : PubsubIQSetPacketBase
	{
			private string	_nodeID;

			public PubsubIQSetPacketWithNodeBase( string customPubSubNode )
				:base( customPubSubNode )
			{
				// Guid.ToString gives the 36-character hyphenated form, for example eight hex
				// digits, a hyphen, then four more.
				this._nodeID	= Guid.NewGuid().ToString();
			}

			public PubsubIQSetPacketWithNodeBase( string customPubSubNode, JabberID toJID )
				:base( customPubSubNode, toJID )
			{
				this._nodeID	= Guid.NewGuid().ToString();
			}

			public PubsubIQSetPacketWithNodeBase( string customPubSubNode, string customNodeNamespace )
				:base( customPubSubNode, customNodeNamespace )
			{
				this._nodeID	= Guid.NewGuid().ToString();
			}

			public PubsubIQSetPacketWithNodeBase( string customPubSubNode, Type responsePacketType )
				:base( customPubSubNode, responsePacketType )
			{
				this._nodeID	= Guid.NewGuid().ToString();
			}

			public PubsubIQSetPacketWithNodeBase( string customPubSubNode, JabberID toJID, Type responsePacketType )
				:base( customPubSubNode, toJID, responsePacketType )
			{
				this._nodeID	= Guid.NewGuid().ToString();
			}

			public PubsubIQSetPacketWithNodeBase( string customPubSubNode, string customNodeNamespace, JabberID toJID )
				:base( customPubSubNode, customNodeNamespace, toJID )
			{
				this._nodeID	= Guid.NewGuid().ToString();
			}

			public PubsubIQSetPacketWithNodeBase( string customPubSubNode, string customNodeNamespace, Type responsePacketType )
				:base( customPubSubNode, customNodeNamespace, responsePacketType )
			{
				this._nodeID	= Guid.NewGuid().ToString();
			}

			public PubsubIQSetPacketWithNodeBase( string customPubSubNode, string customNodeNamespace, JabberID toJID, Type responsePacketType )
				:base( customPubSubNode, customNodeNamespace, toJID, responsePacketType )
			{
				this._nodeID	= Guid.NewGuid().ToString();
			}

			/// <summary>
			/// Must run after base.GetProperties, which creates the custom child; without it the
			/// indexer would return null and SetAttribute would throw.
			/// </summary>
			public override void GetProperties(XmlNode properties)
			{
				base.GetProperties ( properties );

				// Get the node...
				this.GetPubSubNode( properties )[ this.SubNodeName, this.SubNodeNamespace ].SetAttribute( "node", this.NodeID );
			}

			public override bool MatchesXML(XmlDocument XML)
			{
				// First let's see if the base packets match...
				if ( !base.MatchesXML( XML ))
				{
					return false;
				}
			
				XmlElement	node		= this.GetPubSubNode( XML )[ this.SubNodeName, this.SubNodeNamespace ];
			
				// The base match has already checked that the child exists, so node is not null
				// here.
				if ( !node.HasAttribute( "node" ) )
				{
					return false;
				}

				// All good...
				return true;
			}

			public override void SetProperties(XmlNode properties)
			{
				base.SetProperties ( properties );

				// GetAttribute returns an empty string when the attribute is missing, and the
				// NodeID setter rejects that with ArgumentException. So reading XML that lacks a
				// node attribute throws.
				this.NodeID	= this.GetPubSubNode( properties )[ this.SubNodeName, this.SubNodeNamespace ].GetAttribute( "node" );
			}

			#region Properties

			public string NodeID
			{
				get{ return this._nodeID; }
				// Rejects null with ArgumentNullException and the empty string with
				// ArgumentException. Any other string, including whitespace, is accepted.
				set
				{
					if ( value == null )
					{
						throw new ArgumentNullException( "nodeID" );
					}

					if ( value.Equals( string.Empty) )
					{
						throw new ArgumentException( "nodeID" );
					}

					this._nodeID = value;
				}
			}
			#endregion
		}
}
