using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	#region Documentation
	/// <summary>
	/// Represents a PubSub IQ result packet
	/// </summary>
	#endregion
	public abstract class NodeConfigurationFormResponseBase : IQResultPacket
	{
		#region Declares
		private DataForm _configurationForm;
		#endregion

		#region Construction
		/// <summary>
		/// The parameterless form is used by the packet factory to build an empty instance before
		/// SetProperties fills it.
		/// </summary>
		public NodeConfigurationFormResponseBase(): base("http://jabber.org/protocol/pubsub#owner", "pubsub")
		{
			_configurationForm = new DataForm();
		}

		public NodeConfigurationFormResponseBase(NodeConfigurationFormRequestBase p, DataForm df): base("http://jabber.org/protocol/pubsub#owner", "pubsub", p)
		{
			_configurationForm = new DataForm();
			// The supplied form replaces the freshly created one, so the response shares the
			// caller's DataForm object.
			_configurationForm = df;
		}
		#endregion
	
		

	
		#region Methods
		/// <summary>
		/// This assumes iq, pubsub and configure all exist; if any is missing, the indexer returns
		/// null and the next lookup throws NullReferenceException.
		/// </summary>
		protected XmlElement GetConfigureNode(XmlNode x)
		{
			return x["iq"]["pubsub", "http://jabber.org/protocol/pubsub#owner"]["configure", "http://jabber.org/protocol/pubsub#owner"];
		}

		/// <summary>
		/// Return an XML document representing the instance data for the type and all child types contained within
		/// </summary>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			XmlElement iqNode = properties["iq"];
			XmlElement pubSubNode = iqNode["pubsub", "http://jabber.org/protocol/pubsub#owner"];
			
			// The configure element is fetched or created, so a subclass that writes the node
			// attribute later finds this same element.
			XmlElement configNode = XMLNodeUtilities.GetCreateElement(pubSubNode, "configure", "http://jabber.org/protocol/pubsub#owner", true);
			// The x element is always appended, so calling GetProperties twice on the same node
			// adds a second form.
			XmlElement dataNode = configNode.OwnerDocument.CreateElement("x", "jabber:x:data");
			configNode.AppendChild(dataNode);

			this._configurationForm.WriteFormToXML(dataNode);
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

			// If the base check passes without a pubsub#owner child, pubSubNode is null and the
			// next line throws instead of returning false.
			XmlElement pubSubNode = XML["iq"]["pubsub", "http://jabber.org/protocol/pubsub#owner"];
						
			return (pubSubNode["configure", "http://jabber.org/protocol/pubsub#owner"] != null);
		}


		/// <summary>
		/// Populates the type with data from an XmlDocument
		/// </summary>
		/// <param name="properties">the XML Document from which to populate the instance</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);					

			XmlElement configNode = this.GetConfigureNode(properties);			
			// If the configure element has no jabber:x:data child, a null element is passed to
			// ReadFormFromXML.
			XmlElement dataNode = configNode["x", "jabber:x:data"];
						
			this._configurationForm.ReadFormFromXML(dataNode);
		}

		#endregion

		#region Properties
		public DataForm ConfigurationForm
		{
			get { return this._configurationForm; }
		}

		#endregion
	}
}
