using System;
using System.Collections;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Commands
{
	/// <summary>
	/// Summary description for CommandPayloadCollection.
	/// </summary>
	public class CommandPayloadCollection : CollectionBase
	{
		/// <summary>
		/// Created on the first string payload and reused, so every element built by this
		/// collection shares one owner document.
		/// </summary>
		private XmlDocument doc = null; 

		/// <summary>
		/// Gets an object that can be used to synchronize access to 
		/// the <see cref="Raldatro.DrareTro.Core.IQ.Commands.CommandPayloadCollection"/>.
		/// </summary>
		/// <value>An object that can be used to synchronize access to the <see cref="CommandPayloadCollection"/>.</value>
		public new object SyncRoot
		{
			get
			{
				return List.SyncRoot;
			}
		}

		/// <summary>
		/// Constructs an instance of the <see cref="Raldatro.DrareTro.Core.IQ.Commands.CommandPayloadCollection"/>.
		/// </summary>
		public CommandPayloadCollection() : base()
		{
		}

		/// <summary>
		/// Adds an existing XML element to the collection of payloads.
		/// </summary>
		/// <param name="payloadXMLElement">The XML element to add.</param>
		public void Add(XmlElement payloadXMLElement)
		{
			// A null element is silently ignored rather than stored, so the enumerators below
			// never meet a null entry.
			if (payloadXMLElement != null)
				InnerList.Add(payloadXMLElement);
		}

		/// <summary>
		/// Adds a payload by name and JabberID and adds it to the collection.
		/// </summary>
		/// <param name="payloadName">The name of the payload to add.</param>
		public void Add(string payloadName, JabberID payloadData)
		{
			// A null JabberID throws a NullReferenceException here, not the ArgumentNullException
			// raised by the string overload.
			Add(payloadName, payloadData.ToString());
		}

		/// <summary>
		/// Adds a payload by name and boolean and adds it to the collection.
		/// </summary>
		public void Add(string payloadName, bool payloadData)
		{
			// bool.ToString gives "True" or "False", which bool.Parse in ItemByNameAsBoolean reads
			// back.
			Add(payloadName, payloadData.ToString());
		}

		/// <summary>
		/// Adds a payload by name and integer and adds it to the collection.
		/// </summary>
		/// <param name="payloadName">The name of the payload to add.</param>
		/// <param name="payloadData">The integer data to add.</param>
		public void Add(string payloadName, int payloadData)
		{
			Add(payloadName, payloadData.ToString());
		}

		/// <summary>
		/// Adds a payload by name and string and adds it to the collection.
		/// </summary>
		/// <param name="payloadName">The name of the payload to add.</param>
		/// <param name="payloadData">The string data to add.</param>
		public void Add(string payloadName, string payloadData)
		{
			if (payloadName == null)
				throw new ArgumentNullException("payloadName");

			if (payloadData == null)
				throw new ArgumentNullException("payloadData");

			if (doc == null)
				doc = new XmlDocument();

			// Every named payload goes into the ad-hoc commands namespace, whatever name is given.
			XmlElement e = doc.CreateElement(payloadName, "http://jabber.org/protocol/commands");
			e.InnerText = payloadData;

			InnerList.Add(e);
		}

		/// <summary>
		/// Determines if the collection contains a payload with a specific name.
		/// </summary>
		/// <param name="name">The name of the payload.</param>
		/// <returns>True if the collection contains the specified payload, false otherwise.</returns>
		public bool Contains(string name)
		{
			// Matching uses the qualified Name, so a prefixed element such as "x:foo" does not
			// match "foo". The first match wins when names repeat.
			foreach (XmlElement e in this)
			{
				if (e.Name.Equals(name))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a payload by name and returns it as a boolean.
		/// </summary>
		/// <param name="name">The name of the payload.</param>
		/// <param name="defaultValue">The default value to return if the object isn't found.</param>
		/// <returns>The payload value if it's found, the default value if not.</returns>
		public bool ItemByNameAsBoolean(string name, bool defaultValue)
		{
			// Only the first element with the name is read. bool.Parse throws on any text other
			// than true or false, in any letter case, so bad data throws rather than giving the
			// default.
			foreach (XmlElement e in this)
			{
				if (e.Name.Equals(name))
					return bool.Parse(e.InnerText);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets a payload by name and returns it as an integer.
		/// </summary>
		/// <param name="name">The name of the payload.</param>
		/// <param name="defaultValue">The default value to return if the object isn't found.</param>
		/// <returns>The payload value if it's found, the default value if not.</returns>
		public int ItemByNameAsInt32(string name, int defaultValue)
		{
			// int.Parse throws on text that is not an integer or does not fit in Int32. The
			// default is used only when the name is absent.
			foreach (XmlElement e in this)
			{
				if (e.Name.Equals(name))
					return int.Parse(e.InnerText);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets a payload by name and returns it as a JabberID.
		/// </summary>
		/// <param name="name">The name of the payload.</param>
		/// <param name="defaultValue">The default value to return if the object isn't found.</param>
		/// <returns>The payload value if it's found, the default value if not.</returns>
		public JabberID ItemByNameAsJabberID(string name, JabberID defaultValue)
		{
			foreach (XmlElement e in this)
			{
				if (e.Name.Equals(name))
				{
					// A found element is parsed afresh, while a missing one returns a clone of the
					// default, so callers never get the default instance itself.
					return JabberID.Parse(e.InnerText, true);
				}
			}

			// A null default throws here when the name is absent.
			return defaultValue.CloneAsJID();
		}

		/// <summary>
		/// Gets a payload by name and returns it as a string.
		/// </summary>
		/// <param name="name">The name of the payload.</param>
		/// <param name="defaultValue">The default value to return if the object isn't found.</param>
		/// <returns>The payload value if it's found, the default value if not.</returns>
		public string ItemByNameAsText(string name, string defaultValue)
		{
			foreach (XmlElement e in this)
			{
				if (e.Name.Equals(name))
					return e.InnerText;
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets a payload by name and returns it as an XmlElement.
		/// </summary>
		/// <param name="name">The name of the payload.</param>
		/// <returns>The payload value if it's found, null if it can't be found.</returns>
		public XmlElement ItemByNameAsXml(string name)
		{
			foreach (XmlElement e in this)
			{
				if (e.Name.Equals(name))
					return e;
			}

			return null;
		}
	}
}
