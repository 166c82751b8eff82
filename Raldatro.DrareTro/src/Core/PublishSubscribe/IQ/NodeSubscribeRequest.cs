using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// Summary description for NodeSubscribeRequest.
	/// </summary>
	public class NodeSubscribeRequest : PubsubIQSetPacketWithNodeBase
	{
		JabberID	_jid;

		/// <summary>
		/// Used when building from incoming XML. The subscribing jid stays null until SetProperties
		/// runs.
		/// </summary>
		public NodeSubscribeRequest()
			: base( "subscribe", typeof( NodeSubscribeResponse ) )
		{
		}

		public NodeSubscribeRequest( JabberID toJID, string nodeID, JabberID subscribingJID )
			:base( "subscribe", toJID, typeof( NodeSubscribeResponse ) )
		{
			// JID is REQUIRED
			if ( subscribingJID == null )
			{
				throw new ArgumentException( "subscribingJID" );
			}

			// The NodeID setter throws for a null or empty nodeID.
			this.NodeID	= nodeID;

			// save the subscribing jid off....
			this._jid	= subscribingJID;
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties ( properties );

			// Get our Node...
			XmlElement	node		= this.GetCustomNode( properties );

			// Set the attributes...
			if ( this._jid != null )
			{
				node.SetAttribute( "jid", this._jid.ToString() );
			}
			else
			{
				// A null jid is written as an empty jid attribute rather than being left out.
				node.SetAttribute( "jid", string.Empty );
			}
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties ( properties );

			// Get the pubsub node...
			XmlElement	pubsubNode	= this.GetPubSubNode( properties );
			XmlElement	subNode		= this.GetCustomNode( properties );

			// Get the attributes...
			if ( subNode.HasAttribute( "jid" ) )
			{
				// An unparseable jid marks the packet non-compliant instead of throwing, and the
				// previous _jid is kept.
				try
				{
					this._jid	= JabberID.Parse( subNode.GetAttribute( "jid" ) );
				}
				catch ( Exception )
				{
					this.IsCompliant	= false;
				}
			}
			else
			{
				// A missing jid attribute clears any earlier value.
				this._jid	= null;
			}

			// No use in setting node ID as it is GOT and SET in the base object....
		}

		#region Properties

		public JabberID SubscribingJID
		{
			get{ return this._jid; }
			set
			{
				// JID is REQUIRED
				if ( value == null )
				{
					throw new ArgumentException( "jid" );
				}

				// save the subscribing jid off....
				this._jid	= value;
			}
		}
		#endregion
	}
}
