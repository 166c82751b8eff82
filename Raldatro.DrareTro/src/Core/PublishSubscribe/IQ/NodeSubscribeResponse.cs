using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	#region Documentation
	/// <summary>
	/// Represents a PubSub subscribe response packet
	/// </summary>
	#endregion
	public class NodeSubscribeResponse : PubSubIQResultPacketBase
	{
		#region Construction
		public NodeSubscribeResponse():base("http://jabber.org/protocol/pubsub")
		{
			this._affiliatedEntity = new AffiliatedEntity();
		}

		/// <summary>
		/// The false argument is passed to the base constructor, which decides what it means.
		/// </summary>
		public NodeSubscribeResponse(NodeSubscribeRequest p): base(p, false)
		{
			this._affiliatedEntity = new AffiliatedEntity();
		}
		#endregion
		
		#region Methods


		/// <summary>
		/// Return an XML document representing the instance data for the type and all child types contained within
		/// </summary>
		public override void GetProperties(XmlNode properties)
		{
			//Call Base Class
			base.GetProperties (properties);

			AffiliatedEntityCollection se = new AffiliatedEntityCollection();		
			// The single affiliation is wrapped in a collection so that the collection's
			// serializer writes it.
			se.Add(this._affiliatedEntity);
			
			se.GetProperties(this.GetPubSubNode(properties));			
		}


		/// <summary>
		/// Determine whether or not the XML document matches this message type
		/// </summary>
		/// <param name="XML">The XML document to be tested</param>
		/// <returns>True if working, false if not</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			if(!base.MatchesXML(XML))
			{
				return false;
			}

			XmlElement pubSubNode = this.GetPubSubNode(XML);
					
			// An entity child in the pubsub namespace marks this as a subscribe reply.
			return (pubSubNode["entity", "http://jabber.org/protocol/pubsub"] != null);
		}


		/// <summary>
		/// Populates the type with data from an XmlDocument
		/// </summary>
		/// <param name="properties">the XML Document from which to populate the instance</param>
		public override void SetProperties(XmlNode properties)
		{
			//Call Base Class
			base.SetProperties (properties);

			AffiliatedEntityCollection se = new AffiliatedEntityCollection();		
			se.SetProperties(this.GetPubSubNode(properties));

			// Only the first entity is kept; any others are ignored, and if there are none the
			// default empty entity stays.
			foreach(AffiliatedEntity o in se)
			{
				this._affiliatedEntity = o;
				break;
			}
		}
		#endregion

		#region Delcares
		private AffiliatedEntity _affiliatedEntity;
		#endregion

		#region properties
		public AffiliatedEntity Affiliation
		{
			get
			{
				return this._affiliatedEntity;
			}
		}
		#endregion
	}
}
