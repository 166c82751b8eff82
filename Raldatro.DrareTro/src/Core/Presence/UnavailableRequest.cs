using System;
using System.Xml;
using System.Collections.Generic;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Presence
{
	/// <summary>
	/// Presence of type "unavailable". Status text is kept per culture, with string.Empty as the
	/// key for the default language.
	/// </summary>
	public class UnavailableRequest : TypedPresenceBase, ITranslatablePacket, IAvailabilityPresence
	{
		#region Fields

		private Dictionary<string, string> _statusesByCulture;

		#endregion

		#region Construction

		public UnavailableRequest()
			: base("unavailable")
		{
			// Every other constructor chains here, so the dictionary exists before any status is
			// stored and is never null.
			_statusesByCulture = new Dictionary<string, string>();
		}

		/// <summary>
		/// Instantiates a new unavailable 'presence type' packet using the specified <see cref="JabberID"/> for its
		/// <see cref="Packet.To"/> property.  You can use the <see cref="UnavailableRequest.#ctor()"/> constructor to
		/// create an unavailable 'presence type' packet and leave its <see cref="Packet.To"/> property with a null value.
		/// This should only be done, however, when generating a broadcast, or general unavailabling of the user.
		/// </summary>
		/// <param name="toJID">The JID to which to send the unavailable packet.</param>
		public UnavailableRequest(JabberID toJID)
			: this()
		{
			To = toJID;
		}

		/// <summary>
		/// Instantiates a new unavailable 'presence type' packet using the specified unavailable status.
		/// </summary>
		/// <param name="unavailableStatus">The status item value used to indicate the unavailability status.</param>
		public UnavailableRequest(string unavailableStatus)
			: this()
		{
			// Stored under string.Empty, so it is the value read back through Status.
			_statusesByCulture[string.Empty] = unavailableStatus;
		}

		/// <summary>
		/// Instantiates a new unavailable 'presence type' packet using the specified <see cref="JabberID"/> for its
		/// <see cref="Packet.To"/> property.
		/// </summary>
		/// <param name="toJID">The JID to which to send the unavailable packet.</param>
		/// <param name="unavailableStatus">The status item value used to define the unavailability status.</param>
		public UnavailableRequest(JabberID toJID, string unavailableStatus)
			: this(toJID)
		{
			_statusesByCulture[string.Empty] = unavailableStatus;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates an instance of the packet
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			return new UnavailableRequest();
		}

		/// <summary>
		/// Adds presence data to the XML element.
		/// </summary>
		/// <param name="properties">XML element to add data to.</param>
		public override void GetProperties(XmlNode properties)
		{
			//Call base class first.
			base.GetProperties(properties);

			//Get the pointer to the Presence tag.
			System.Xml.XmlElement presence = properties["presence"];

			//Add the status tag
			GetPropertiesForLangEnabledElement("status", presence, _statusesByCulture);
		}

		/// <summary>
		/// Returns the live dictionary, so a translator writing into it changes what GetProperties
		/// emits.
		/// </summary>
		public Dictionary<string, string>[] LanguageElementsToTranslate()
		{
			return new Dictionary<string,string>[] { this._statusesByCulture };
		}

		/// <summary>
		/// Populate this object from XML.
		/// </summary>
		/// <param name="properties">Presence packet to.</param>
		public override void SetProperties(XmlNode properties)
		{
			//Call the base function.
			base.SetProperties(properties);

			//Set the status string for this packet.
			SetPropertiesForLangEnabledElement("status", properties["presence"], _statusesByCulture);
		}

		#endregion

		#region Properties

		PresencePacket IAvailabilityPresence.OriginalPacket
		{
			// Returns this packet itself, not a copy.
			get { return this; }
		}

		public AvailableRequest.ShowValuesEnum Show
		{
			get { return AvailableRequest.ShowValuesEnum.Unavailable; }
			// Fixed to Unavailable for this packet type; assigning any value throws
			// NotSupportedException.
			set { throw new NotSupportedException("The show value is always Unavailable for an UnavailableRequest."); }
		}

		/// <summary>
		/// Gets or sets the default language status value.
		/// </summary>
		/// <value>
		/// A string value that represents the default status value.  If it is not set (or set to a null or empty
		/// string value), then a status element will not be populated in the <see cref="Packet.GetProperties"/> method.
		/// </value>
		public string Status
		{
			get
			{
				string value;
				// A missing default entry reads as string.Empty; null comes back only if null was
				// stored.
				if (_statusesByCulture.TryGetValue(string.Empty, out value))
					return value;
				return string.Empty;
			}
			set
			{
				// Only the default-language entry is replaced; entries for other cultures are
				// kept.
				_statusesByCulture[string.Empty] = value;
			}
		}

		/// <summary>
		/// Gets a collection where the key is the culture name associated with the value.
		/// </summary>
		/// <remarks>
		/// <para>It is possible to enter multiple language status messages for this packet.</para>
		/// <para>The key value must follow the ISO language format, which is &lt;language&gt;-&lt;COUNTRY&gt;. If no
		/// country is specified, then the language is treated as the default.  In this case, if no culture is
		/// specified, then the key would be string.Empty.</para>
		/// </remarks>
		public Dictionary<string, string> StatusesByCulture 
		{
			// Returned by reference, so callers can add or remove cultures directly.
			get { return _statusesByCulture; }
		}

		#endregion
	}
}
