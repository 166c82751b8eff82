/*
 * Maps a data form, an x element in the jabber:x:data namespace, to and from XML. It keeps the
 * form's type attribute, title and instructions here and leaves the field content to subclasses
 * through ReadFormFromXML and WriteFormToXML. Writing goes through GetProperties, which finds or
 * creates the x element, sets the header values and then calls WriteFormToXML. GetXML and
 * GetXMLAsDomDocument start that from XMLSkeleton. Reading goes through SetProperties, which
 * resets the header, finds the x element the same ways, reads the header back and then calls
 * ReadFormFromXML. The Post hooks send packet processing into these same two methods.
 */
namespace Raldatro.DrareTro.Core.Extensions.Data
{
	using System;
	using System.Diagnostics;
	using System.Xml;
	using Base;

	public abstract class DataExtension : PacketExtension, IPersistable
	{
		#region Constructors

		/////////////////////////////////////////////////////
		#region
		public DataExtension(): base()
		{}

		/// <summary>
		/// Any header value not passed to a constructor stays null until set or loaded.
		/// </summary>
		public DataExtension(string type): base()
		{
			this._type = type;
		}

		public DataExtension(string type, string title): base()
		{
			this._type = type;
			this._title = title;
		}

		public DataExtension(string type, string title, string instructions): base()
		{
			this._type = type;
			this._title = title;
			this._instructions = instructions;
		}
		#endregion

		#endregion

		#region Member Variables
		/////////////////////////////////////////////////////
		#region
		private string				_instructions			= null;
		private string				_title					= null;
		private string				_type					= null;

		#endregion
		#endregion

		#region Delegates (Use these to deal with unknown data structure)
		#endregion

		#region Members

		///////////////////////////////////////////////////
		#region
		public override bool ContainedInXML(XmlDocument packetXML)
		{
			XmlElement docRoot = packetXML.DocumentElement;

			// For an iq packet the x element is looked for beneath the iq's first child, otherwise
			// beneath the root itself. It only counts when its type attribute equals this
			// extension's type, for example "result".
			if(docRoot.Name.Equals("iq"))
			{
				if (docRoot.FirstChild!= null)
				{
					XmlElement x = XMLNodeUtilities.GetElement((XmlElement)docRoot.FirstChild, "x", "jabber:x:data");

					// If there is an XElement present with the correct mime type we return true
					if(x != null)
					{
						if(x.GetAttribute("type").Equals(this._type))
						{
							return true;
						}
					}
				}
			}
			else
			{
				XmlElement x = XMLNodeUtilities.GetElement(docRoot, "x", "jabber:x:data");

				// If there is an XElement present with the correct mime type we return true
				if( x != null)
				{
					if(x.GetAttribute("type").Equals(this._type))
					{
						return true;
					}
				}
			}

			// Not here
			return false;
		}

		/// <summary>
		/// Update the properties with the form's data content
		/// </summary>
		/// <param name="properties"></param>
		public void GetProperties(XmlNode properties)
		{
			if (properties.FirstChild!= null)
			{
				XmlElement target = null;

				// Three layouts are handled. Under iq, the x element is found or created under the
				// iq's first child. A node that is itself a jabber:x:data x element is used
				// directly. Anything else gets the x element found or created under its first
				// child.
				if (properties.FirstChild.Name.Equals("iq"))
				{
					if (properties.FirstChild != null
						&& properties.FirstChild.FirstChild != null)
					{
						XmlElement parent = (XmlElement) properties.FirstChild.FirstChild;
						target = XMLNodeUtilities.GetCreateElement(parent, "x", "jabber:x:data", true, false);
					}
				}
				else if (properties.FirstChild.Name.Equals("x") 
					&& properties.FirstChild.NamespaceURI.Equals("jabber:x:data"))
				{
					target = (XmlElement)properties.FirstChild;
				}
				else
				{
					XmlElement parent = (XmlElement) properties.FirstChild;
					target = XMLNodeUtilities.GetCreateElement(parent, "x", "jabber:x:data", true, false);
				}

				if (target!= null)
					{
					// The header values are written before the subclass writes the form body into
					// the same element.
					XMLNodeUtilities.SetAttribute(target, "type", _type);
					XMLNodeUtilities.SetElementText(target, "instructions", _instructions, "jabber:x:data");
					XMLNodeUtilities.SetElementText(target, "title", _title, "jabber:x:data");
					WriteFormToXML(target);
				}
			}
		}

		/// <summary>
		/// Update the properties with the form's data content
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="createXNode"></param>
		public void GetProperties(XmlElement parent, bool createXNode)
		{
			// The x element is ensured under parent, but GetProperties(parent) still inspects
			// parent's first child to decide where to write.
			if (createXNode)
				XMLNodeUtilities.GetCreateElement(parent, "x", "jabber:x:data", true);

			GetProperties(parent);
		}

		public string GetXML()
		{
			return GetXMLAsDomDocument().OuterXml;
		}

		public XmlDocument GetXMLAsDomDocument()
		{
			// XMLSkeleton builds a new document on each get. Its first child is an empty x
			// element, so GetProperties takes the direct-x branch and writes into it.
			XmlDocument xmldoc = XMLSkeleton;
			XmlNode targetNode;
			targetNode = xmldoc;
			GetProperties(targetNode);

			return xmldoc;
		}

		public void LoadXML(string XML)
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(XML);
			LoadXML(xml);
		}

		public void LoadXML(XmlDocument XML)
		{
			SetProperties(XML);
		}

		public override void PostGetProperties(XmlNode properties)
		{
			GetProperties(properties);
		}

		public override void PostSetProperties(XmlNode properties)
		{
			SetProperties(properties);
		}

		public void SetProperties(XmlNode properties)
		{
			// The header is reset first so values from an earlier load never survive. If no x
			// element is found, all three end up as empty strings rather than null.
			_type = string.Empty;
			_instructions = string.Empty;
			_title = string.Empty;

			// Check to see if the packet hs the correct compoenets, we advance throgh 
			// child nodes till we find a match, by this method we can place the data 
			// comonent anywhere in the packet and have it found 
			XmlElement source = null;

			// properties must have a first child here. The same three layouts as in GetProperties
			// are searched, but nothing is created.
			if (properties.FirstChild.Name.Equals("iq"))
			{
				XmlNode child = properties.FirstChild.FirstChild;
				if(child != null)
					source = XMLNodeUtilities.GetElement((XmlElement)child, "x", "jabber:x:data");
			}
			else if (properties.FirstChild.Name.Equals("x") 
				&& properties.FirstChild.NamespaceURI.Equals("jabber:x:data"))
			{
				source = (XmlElement)properties.FirstChild;
			}
			else
			{
				XmlElement parent = (XmlElement) properties.FirstChild;
				source = XMLNodeUtilities.GetElement(parent, "x", "jabber:x:data");
			}

			if (source != null)
			{
				_type = source.GetAttribute("type");
				_instructions = XMLNodeUtilities.GetNodeText(source["instructions"]);
				_title = XMLNodeUtilities.GetNodeText(source["title"]);
				// The subclass reads its fields only after the header has been read from the same
				// x element.
				ReadFormFromXML(source);
			}
		}

		public void SetProperties(XmlElement parent, bool createXNode)
		{
			if (createXNode)
				XMLNodeUtilities.GetCreateElement(parent, "x", "jabber:x:data", false);

			SetProperties(parent);
		}

		#region Abstract Methods and + Overrides
		/// <summary>
		/// Subclasses read and write the field content of the x element. These are called only from
		/// SetProperties and GetProperties, after the header has been handled.
		/// </summary>
		public abstract void ReadFormFromXML(XmlElement formRoot);
		public abstract void WriteFormToXML(XmlElement formRoot);
		#endregion

		#endregion

		#endregion

		#region Properties

		public string Instructions
		{
			[DebuggerStepThrough]
			get 
			{
				return this._instructions;
			}
			[DebuggerStepThrough]
			set 
			{
				this._instructions = value;
			}
		}

		public string Title
		{
			[DebuggerStepThrough]
			get 
			{
				return this._title;
			}
			[DebuggerStepThrough]
			set 
			{
				this._title = value;
			}
		}

		public string Type
		{
			[DebuggerStepThrough]
			get 
			{
				return this._type;
			}
			[DebuggerStepThrough]
			set 
			{
				this._type = value;
			}
		}

		/// <summary>
		/// Virtual so a subclass can start GetXML from a different document. The default is a
		/// document holding only an empty jabber:x:data x element.
		/// </summary>
		public virtual XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument result = new XmlDocument();
				result.AppendChild(result.CreateElement("x", "jabber:x:data"));
				return result;
			}
		}

		#endregion 
	}
}
