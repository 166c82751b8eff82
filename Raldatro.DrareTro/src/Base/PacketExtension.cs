/*
 * Defines the base for packet extensions that read and write their own XML inside a packet. The
 * constructor records the concrete runtime type. AddToPacket uses that type so a packet receives
 * at most one extension of each concrete class. Subclasses must supply cloning, detection in
 * packet XML and creation of fresh instances. Each Pre/Post Get/Set hook has a node overload that
 * does nothing by default and a reader/writer overload that moves the XML through a temporary
 * XmlDocument into the node overload.
 */
namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Xml;

	public abstract class PacketExtension : ICloneable
	{
		/// <summary>
		/// Every extension starts at priority 99 until Priority is set or overridden.
		/// </summary>
		private int _priority = 99;
		private Type _myType;

		public PacketExtension()
		{
			_myType = this.GetType();
		}

		#region Delegates
		#endregion

		#region Members

		public void AddToPacket(Packet p)
		{
			// The check is by type, not by instance, so a second instance of the same class is
			// silently not added.
			if ( !p.Extensions.Contains(_myType) )
				p.AddExtension(this);
		}

		public abstract object Clone();

		public abstract bool ContainedInXML(XmlDocument packetXML);

		public abstract PacketExtension CreateInstance();

		public virtual void PostGetProperties(XmlNode properties)
		{
			// By default do nothing
		}

		public virtual void PostGetProperties(XmlWriter writer)
		{
			XmlDocument xmldoc = new XmlDocument();
			// The temporary document gets a "root" element so the node hook has an element to
			// write into. Read() then positions on that element, and ReadOuterXml() sends it,
			// wrapper included, to the writer.
			xmldoc.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "root", ""));

			PostGetProperties(xmldoc);

			XmlNodeReader reader = new XmlNodeReader(xmldoc);

			reader.Read();
			writer.WriteRaw(reader.ReadOuterXml());
		}

		public virtual void PostSetProperties(XmlNode properties)
		{
			// By default do nothing
		}

		public virtual void PostSetProperties(XmlReader reader)
		{
			XmlDocument xmldoc = new XmlDocument();
			// ReadSubtree plus Read positions on the current element, and ReadInnerXml drops that
			// element's own tags. LoadXml needs the remaining content to have exactly one
			// top-level element, otherwise it throws.
			XmlReader subReader = reader.ReadSubtree();
			subReader.Read();
			xmldoc.LoadXml(subReader.ReadInnerXml());

			PostSetProperties(xmldoc);
		}

		public virtual void PreGetProperties(XmlNode properties)
		{
			// By default do nothing
		}

		public virtual void PreGetProperties(XmlWriter writer)
		{
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "root", ""));

			PreGetProperties(xmldoc);

			XmlNodeReader reader = new XmlNodeReader(xmldoc);

			reader.Read();
			writer.WriteRaw(reader.ReadOuterXml());
		}

		public virtual void PreSetProperties(XmlNode properties)
		{
			// By default do nothing
		}

		public virtual void PreSetProperties(XmlReader reader)
		{
			XmlDocument xmldoc = new XmlDocument();
			// Unlike PostSetProperties, this keeps the current element itself, because
			// ReadOuterXml returns its tags as well as its content.
			xmldoc.LoadXml(reader.ReadOuterXml());
			PreSetProperties(xmldoc);
		}

		public PacketExtension ToPacketExtension()
		{
			return this;
		}

		#endregion

		#region Properties

		public virtual int Priority
		{
			get
			{
				return this._priority;
			}
			set
			{
				_priority = value;
			}
		}

		#endregion 
	}
}
