/*
 * Base for pubsub IQ set packets whose iq element holds a pubsub element, which in turn holds one
 * named child, the custom node. Subclasses supply that child's name, and optionally a namespace
 * used for both the pubsub element and the child; otherwise both use the pubsub protocol
 * namespace. GetProperties creates the child, GetPubSubNode and GetCustomNode find it again, and
 * MatchesXML accepts XML only when the base match succeeds and the child is present. Constructors
 * without a response type pass IQResultResponse to the base.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// Summary description for PubsubIQSetPacketBase.
	/// </summary>
	public abstract class PubsubIQSetPacketBase : IQSetPacket
	{
		/// <summary>
		/// Local name of the element placed inside pubsub. It is fixed at construction and
		/// read-only through SubNodeName.
		/// </summary>
		private string	_subNodeName;
		private string	_subNodeNamespace;

		public PubsubIQSetPacketBase( string customPubSubNode )
			:base( "http://jabber.org/protocol/pubsub", "pubsub", typeof( IQResultResponse ) )
		{
			this._subNodeNamespace	= "http://jabber.org/protocol/pubsub";
			this._subNodeName		= customPubSubNode;
		}

		public PubsubIQSetPacketBase( string customPubSubNode, JabberID toJID )
			:base( "http://jabber.org/protocol/pubsub", "pubsub", typeof( IQResultResponse ), toJID )
		{
			this._subNodeNamespace	= "http://jabber.org/protocol/pubsub";
			this._subNodeName		= customPubSubNode;
		}

		/// <summary>
		/// The first namespace assignment is overwritten at once, so with this constructor both the
		/// pubsub element and the child live in customNodeNamespace.
		/// </summary>
		public PubsubIQSetPacketBase( string customPubSubNode, string customNodeNamespace )
			:base( customNodeNamespace, "pubsub", typeof( IQResultResponse ) )
		{
			this._subNodeNamespace	= "http://jabber.org/protocol/pubsub";
			this._subNodeName		= customPubSubNode;
			this._subNodeNamespace	= customNodeNamespace;
		}

		public PubsubIQSetPacketBase( string customPubSubNode, Type responsePacketType )
			:base( "http://jabber.org/protocol/pubsub", "pubsub", responsePacketType )
		{
			this._subNodeNamespace	= "http://jabber.org/protocol/pubsub";
			this._subNodeName		= customPubSubNode;
		}

		public PubsubIQSetPacketBase( string customPubSubNode, JabberID toJID, Type responsePacketType )
			:base( "http://jabber.org/protocol/pubsub", "pubsub", responsePacketType, toJID )
		{
			this._subNodeNamespace	= "http://jabber.org/protocol/pubsub";
			this._subNodeName		= customPubSubNode;
		}

		public PubsubIQSetPacketBase( string customPubSubNode, string customNodeNamespace, JabberID toJID )
			:base( customNodeNamespace, "pubsub", typeof( IQResultResponse ), toJID )
		{
			this._subNodeNamespace	= "http://jabber.org/protocol/pubsub";
			this._subNodeName		= customPubSubNode;
			this._subNodeNamespace	= customNodeNamespace;
		}

		public PubsubIQSetPacketBase( string customPubSubNode, string customNodeNamespace, Type responsePacketType )
			:base( customNodeNamespace, "pubsub", responsePacketType )
		{
			this._subNodeNamespace	= "http://jabber.org/protocol/pubsub";
			this._subNodeName		= customPubSubNode;
			this._subNodeNamespace	= customNodeNamespace;
		}

		public PubsubIQSetPacketBase( string customPubSubNode, string customNodeNamespace, JabberID toJID, Type responsePacketType )
			:base( customNodeNamespace, "pubsub", responsePacketType, toJID )
		{
			this._subNodeNamespace	= "http://jabber.org/protocol/pubsub";
			this._subNodeName		= customPubSubNode;
			this._subNodeNamespace	= customNodeNamespace;
		}

        /// <summary>
        /// A missing child gives null. If the pubsub element itself is absent, GetPubSubNode
        /// returns null and this indexer throws a NullReferenceException.
        /// </summary>
        public XmlElement GetCustomNode(XmlNode properties)
		{
			return this.GetPubSubNode( properties )[ this.SubNodeName, this.SubNodeNamespace ];
		}

		/// <summary>
		/// Runs after the base writes the iq and pubsub elements, because GetPubSubNode has to find
		/// them before the child can be created beneath pubsub.
		/// </summary>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties ( properties );

			// Create the node...
			XMLNodeUtilities.GetCreateElement( this.GetPubSubNode( properties ), this.SubNodeName, this.SubNodeNamespace, true );
		}

		/// <summary>
		/// Looks pubsub up in SubNodeNamespace, the same namespace handed to the base constructor.
		/// A missing iq element throws here.
		/// </summary>
		public XmlElement GetPubSubNode( XmlNode properties )
		{
			return properties[ "iq" ][ "pubsub", this.SubNodeNamespace ];
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			// First let's see if the base packets match...
			if ( !base.MatchesXML( XML ))
			{
				return false;
			}
			
			// Reads the field directly rather than SubNodeName; both return the same value.
			XmlElement	node		= this.GetPubSubNode( XML )[ this._subNodeName, this.SubNodeNamespace ];
			
			if ( node == null )
			{
				return false;
			}

			// All good...
			return true;
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties ( properties );
		}

		#region Properties

		public string SubNodeName
		{
			get{ return this._subNodeName; }
		}

		public string SubNodeNamespace
		{
			get{ return this._subNodeNamespace; }
		}
		#endregion
	}
}
