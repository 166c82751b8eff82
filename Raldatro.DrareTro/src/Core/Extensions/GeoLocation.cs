using System;
using System.Globalization;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// Provides geolocation functionality (XEP0080)
	/// See http://www.xmpp.org/extensions/xep-0080.html.
	/// </summary>
	[AsynchronousPacketExtension(false, true, false)]
	public class GeoLocation : PacketExtension
	{
		private const string ElementName = "geoloc";

		/// <summary>
		/// Creates an instance of the geolocation packet
		/// </summary>
		public GeoLocation()
		{
			// MinValue marks "no timestamp", and PostGetProperties then omits the timestamp
			// attribute.
			TimeStamp = DateTime.MinValue;
		}

		/// <summary>
		/// Gets the accuracy of the point of geolocation
		/// </summary>
		public double Accuracy { get; set; }

		/// <summary>
		/// Gets the altitude of the point of geolocation
		/// </summary>
		public double Altitude { get; set; }

		/// <summary>
		/// Gets the area of the point of geolocation
		/// </summary>
		public string Area { get; set; }

		/// <summary>
		/// Gets the bearing of the point of geolocation
		/// </summary>
		public double Bearing { get; set; }

		/// <summary>
		/// Gets the building of the point of geolocation
		/// </summary>
		public string Building { get; set; }

		/// <summary>
		/// Gets the country of the point of geolocation
		/// </summary>
		public string Country { get; set; }

		/// <summary>
		/// Gets the country code of the point of geolocation
		/// </summary>
		public string CountryCode { get; set; }

		/// <summary>
		/// Gets the datum of the point of geolocation.
		/// </summary>
		public string Datum { get; set; }

		/// <summary>
		/// The description of the geolocation
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets the z-axis error of the point of geoloation
		/// </summary>
		public double Error { get; set; }

		/// <summary>
		/// Gets the floor of the point of geolocation
		/// </summary>
		public string Floor { get; set; }

		/// <summary>
		/// Gets the latitude of the point of geoloation
		/// </summary>
		public double Latitude { get; set; }

		/// <summary>
		/// Gets the uri link to find out more about the geolocation
		/// </summary>
		public Uri Link { get; set; }

		/// <summary>
		/// Gets the locality of the point of geolocation
		/// </summary>
		public string Locality { get; set; }

		/// <summary>
		/// Gets the longitude of the point of geolocation
		/// </summary>
		public double Longitude { get; set; }

		/// <summary>
		/// Gets the postal code of the point of geolocation
		/// </summary>
		public string PostalCode { get; set; }

		/// <summary>
		/// Gets the region of the point of geolocation
		/// </summary>
		public string Region { get; set; }

		/// <summary>
		/// Gets the room of the point of geolocation
		/// </summary>
		public string Room { get; set; }

		/// <summary>
		/// Gets the speed of the point of geolocation
		/// </summary>
		public double Speed { get; set; }

		/// <summary>
		/// Gets the street of the point of geolocation
		/// </summary>
		public string Street { get; set; }

		/// <summary>
		/// Gets the text description of the geolocation
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// Gets the timestamp of the geolocation information (utc timed)
		/// </summary>
		public DateTime TimeStamp { get; set; }

		/// <summary>
		/// Clones this object
		/// </summary>
		/// <returns>The new instance</returns>
		public override object Clone()
		{
			return new GeoLocation()
			{
				Accuracy = this.Accuracy,
				Altitude = this.Altitude,
				Area = this.Area,
				Bearing = this.Bearing,
				Building = this.Building,
				Country = this.Country,
				CountryCode = this.CountryCode,
				Datum = this.Datum,
				Description = this.Description,
				Error = this.Error,
				Floor = this.Floor,
				Latitude = this.Latitude,
				Locality = this.Locality,
				Longitude = this.Longitude,
				PostalCode = this.PostalCode,
				Region = this.Region,
				Room = this.Room,
				Speed = this.Speed,
				Street = this.Street,
				Text = this.Text,
				TimeStamp = this.TimeStamp,
				Link = this.Link,
				Priority = this.Priority
			};
		}

		/// <summary>
		/// Determines whether this paket extension is contained in the XML document
		/// </summary>
		/// <param name="packetXML">The XML document</param>
		/// <returns>A value indicating whether the extension is contained in the xml document</returns>
		public override bool ContainedInXML(XmlDocument packetXML)
		{
			return packetXML.GetElementsByTagName(ElementName, "http://jabber.org/protocol/geoloc").Count > 0;
		}

		/// <summary>
		/// Creates an instance of this packet extension
		/// </summary>
		/// <returns></returns>
		public override PacketExtension CreateInstance()
		{
			return new GeoLocation();
		}

		/// <summary>
		/// Gets the XmlNode for this GeoLocation packet extension
		/// </summary>
		/// <param name="properties"></param>
		public override void PostGetProperties(XmlNode properties)
		{
			XmlElement localProps = (XmlElement)properties.FirstChild;
			XmlElement geoloc = XMLNodeUtilities.GetCreateElement(localProps, ElementName, "http://jabber.org/protocol/geoloc", true);
			if (geoloc != null)
			{
				string name = string.Empty;
				string ns = "http://jabber.org/protocol/geoloc";
				name = "accuracy";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Accuracy);
				name = "alt";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Altitude);
				name = "area";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Area);
				name = "bearing";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Bearing);
				name = "building";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Building);
				name = "country";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Country);
				name = "countrycode";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, CountryCode);
				name = "datum";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Datum);
				name = "description";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Description);
				name = "error";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Error);
				name = "floor";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Floor);
				name = "lat";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Latitude);
				name = "locality";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Locality);
				name = "lon";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Longitude);
				name = "postalcode";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, PostalCode);
				name = "region";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Region);
				name = "room";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Room);
				name = "speed";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Speed);
				name = "street";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Street);
				// The uri element is written only when Link is set, using its absolute form.
				if (Link != null)
				{
					name = "uri";
					XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Link.AbsoluteUri);
				}
				name = "text";
				XMLNodeUtilities.GetCreateAndSetElement(geoloc, name, ns, Text);
				// MinValue means no timestamp. Otherwise the value is converted to UTC before
				// being written as an attribute.
				if (!DateTime.Equals(TimeStamp, DateTime.MinValue))
				{
					XMLNodeUtilities.SetAttribute(geoloc, "timestamp", XmlConvert.ToString(TimeStamp.ToUniversalTime(), XmlDateTimeSerializationMode.Utc));
				}
			}
		}

		/// <summary>
		/// Sets the XmlNode for this GeoLocation packet extension
		/// </summary>
		/// <param name="properties"></param>
		public override void PostSetProperties(XmlNode properties)
		{
			XmlElement localProps = (XmlElement)properties.FirstChild;
			XmlElement geoloc = XMLNodeUtilities.GetElement(localProps, ElementName, "http://jabber.org/protocol/geoloc");

			// Every field is reset before parsing, so values from a previous packet never survive
			// when the element or one of its children is missing. NaN marks an absent number.
			Accuracy = double.NaN;
			Altitude = double.NaN;
			Area = string.Empty;
			Bearing = double.NaN;
			Building = string.Empty;
			Country = string.Empty;
			CountryCode = string.Empty;
			Datum = string.Empty;
			Description = string.Empty;
			Error = double.NaN;
			Floor = string.Empty;
			Latitude = double.NaN;
			Locality = string.Empty;
			Longitude = double.NaN;
			PostalCode = string.Empty;
			Region = string.Empty;
			Room = string.Empty;
			Speed = double.NaN;
			Street = string.Empty;
			Text = string.Empty;
			TimeStamp = new DateTime();
			Link = null;
			if (geoloc != null)
			{
				Accuracy = XMLNodeUtilities.TryGetElementValueAsDouble(geoloc, "accuracy", "http://jabber.org/protocol/geoloc", double.NaN);
				Altitude = XMLNodeUtilities.TryGetElementValueAsDouble(geoloc, "alt", "http://jabber.org/protocol/geoloc", double.NaN);
				Area = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "area", "http://jabber.org/protocol/geoloc", string.Empty);
				Bearing = XMLNodeUtilities.TryGetElementValueAsDouble(geoloc, "bearing", "http://jabber.org/protocol/geoloc", double.NaN);
				Building = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "building", "http://jabber.org/protocol/geoloc", string.Empty);
				Country = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "country", "http://jabber.org/protocol/geoloc", string.Empty);
				CountryCode = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "countrycode", "http://jabber.org/protocol/geoloc", string.Empty);
				Datum = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "datum", "http://jabber.org/protocol/geoloc", string.Empty);
				Description = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "description", "http://jabber.org/protocol/geoloc", string.Empty);
				Error = XMLNodeUtilities.TryGetElementValueAsDouble(geoloc, "error", "http://jabber.org/protocol/geoloc", double.NaN);
				Floor = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "floor", "http://jabber.org/protocol/geoloc", string.Empty);
				Latitude = XMLNodeUtilities.TryGetElementValueAsDouble(geoloc, "lat", "http://jabber.org/protocol/geoloc", double.NaN);
				Locality = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "locality", "http://jabber.org/protocol/geoloc", string.Empty);
				Longitude = XMLNodeUtilities.TryGetElementValueAsDouble(geoloc, "lon", "http://jabber.org/protocol/geoloc", double.NaN);
				PostalCode = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "postalcode", "http://jabber.org/protocol/geoloc", string.Empty);
				Region = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "region", "http://jabber.org/protocol/geoloc", string.Empty);
				Room = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "room", "http://jabber.org/protocol/geoloc", string.Empty);
				Speed = XMLNodeUtilities.TryGetElementValueAsDouble(geoloc, "speed", "http://jabber.org/protocol/geoloc", double.NaN);
				Street = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "street", "http://jabber.org/protocol/geoloc", string.Empty);
				Text = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "text", "http://jabber.org/protocol/geoloc", string.Empty);
				DateTime stamp;
				TimeStamp = DateTime.TryParse(geoloc.GetAttribute("timestamp"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out stamp) ? stamp : XMLNodeUtilities.TryGetElementValueAsDateTime(geoloc, "timestamp", "http://jabber.org/protocol/geoloc", DateTime.MinValue);
				string linkText = XMLNodeUtilities.TryGetElementValueAsString(geoloc, "uri", "http://jabber.org/protocol/geoloc", string.Empty);
				// A malformed or relative uri value leaves Link unset.
				Uri parsedLink;
				if (!string.IsNullOrEmpty(linkText) && Uri.TryCreate(linkText, UriKind.Absolute, out parsedLink))
				{
					Link = parsedLink;
				}
			}
		}
	}
}
