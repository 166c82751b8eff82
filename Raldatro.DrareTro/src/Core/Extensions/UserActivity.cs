using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// Provides a detailed breakdown of a user's current activity
	/// <a href="http://www.xmpp.org/extensions/xep-0108.html">XEP 108</a>
	/// </summary>
	[AsynchronousPacketExtension(false, true, false)]
	public class UserActivity : PacketExtension
	{
		private const string ElementName = "activity";
		/// <summary>
		/// Cached enum types for the Enum.GetName and Enum.Parse calls below.
		/// </summary>
		private static Type GENERAL_ACTIVITY_TYPE = typeof(GeneralActivityType);
		private static Type SPECIFIC_ACTIVITY_TYPE = typeof(SpecificActivityType);

		/// <summary>
		/// Gets/sets the general activity type.
		/// When set to unused the specific activity is also set to unused.
		/// </summary>
		public GeneralActivityType GeneralActivity
		{
			get
			{
				return _generalActivity;
			}
			set
			{
				// Clearing the general activity also clears the specific one, which in turn clears
				// any custom text.
				if (value == GeneralActivityType.unused)
				{
					this.SpecificActivity = SpecificActivityType.unused;
				}
				_generalActivity = value;
			}
		}

		/// <summary>
		/// Gets/sets the specific activity type
		/// When set the specific activity text is not used.
		/// </summary>
		public SpecificActivityType SpecificActivity
		{
			get
			{
				return _specificActivity;
			}
			set
			{
				// Setting an enum value discards custom text, so the two never coexist.
				_specificActivityText = string.Empty;
				_specificActivity = value;
			}
		}

		/// <summary>
		/// Gets/sets the namespace for the specific activity
		/// </summary>
		public string SpecificActivityNameSpace { get; set; }

		/// <summary>
		/// Gets/sets the text only if SpecificActivity is set to unused
		/// </summary>
		public string SpecificActivityText
		{
			get
			{
				string result = _specificActivityText;
				// Without custom text, the enum name is returned, e.g. coding gives "coding", and
				// unused gives "unused".
				if (string.IsNullOrEmpty(result))
				{
					result = Enum.GetName(SPECIFIC_ACTIVITY_TYPE, this.SpecificActivity);
				}
				return result;
			}
			set
			{
				bool gotEnum = true;
				try
				{
					// Input is lowercased before parsing, so "Coding" maps to coding.
					this.SpecificActivity = (UserActivity.SpecificActivityType)Enum.Parse(SPECIFIC_ACTIVITY_TYPE, value.ToLowerInvariant());
					_specificActivityText = string.Empty;
				}
				catch (ArgumentException)
				{
					gotEnum = false;
				}
				if (gotEnum == false)
				{
					// Text that is not an enum name is kept as custom text, with spaces turned
					// into underscores: "on a boat" becomes "on_a_boat". The specific activity
					// becomes unused.
					_specificActivity = SpecificActivityType.unused;
					_specificActivityText = value.Replace(' ', '_');
				}
			}
		}

		/// <summary>
		/// Gets/sets a custom message describing what the user is doing in detailn
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// Clones this object
		/// </summary>
		/// <returns>The new instance</returns>
		public override object Clone()
		{
			return new UserActivity()
			{
				GeneralActivity = this.GeneralActivity,
				SpecificActivity = this.SpecificActivity,
				SpecificActivityText = this.SpecificActivityText,
				SpecificActivityNameSpace = this.SpecificActivityNameSpace,
				Text = this.Text,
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
			return packetXML.GetElementsByTagName(ElementName, "http://jabber.org/protocol/activity").Count > 0;
		}

		/// <summary>
		/// Returns an instance of the PacketExtention
		/// </summary>
		/// <returns>An empty instance of the PacketExtension</returns>
		public override PacketExtension CreateInstance()
		{
			return new UserActivity();
		}

		/// <summary>
		/// Gets the XmlNode for this UserActivity packet extension
		/// </summary>
		/// <param name="properties"></param>
		public override void PostGetProperties(XmlNode properties)
		{
			XmlElement localProps = (XmlElement)properties.FirstChild;
			XmlElement activity = XMLNodeUtilities.GetCreateElement(localProps, ElementName, "http://jabber.org/protocol/activity", true);
			XmlElement specificActivity = null;
			// The general element is named after the enum name and is written only when the
			// general activity is not unused.
			if ((activity != null) && (this.GeneralActivity != GeneralActivityType.unused))
			{
				specificActivity = XMLNodeUtilities.GetCreateElement(activity, Enum.GetName(GENERAL_ACTIVITY_TYPE, this.GeneralActivity), "http://jabber.org/protocol/activity", true);
			}
			// A specific element is written only under a general element and only for a value
			// other than unused or for custom text.
			if ((specificActivity != null) && ((this.SpecificActivity != SpecificActivityType.unused) || !string.IsNullOrEmpty(_specificActivityText)))
			{
				string specificNS = (this.SpecificActivity == SpecificActivityType.unused) ? this.SpecificActivityNameSpace : "http://jabber.org/protocol/activity";
				XMLNodeUtilities.GetCreateElement(specificActivity, this.SpecificActivityText, specificNS, true);
			}
			// The text element is written only when Text is non-empty.
			if ((activity != null) && (!string.IsNullOrEmpty(this.Text)))
			{
				XmlElement text = XMLNodeUtilities.GetCreateElement(activity, "text", "http://jabber.org/protocol/activity", true);
				text.InnerText = this.Text;
			}
		}

		/// <summary>
		/// Sets the XmlNode for this UserActivity packet extension
		/// </summary>
		/// <param name="properties"></param>
		public override void PostSetProperties(XmlNode properties)
		{
			XmlElement localProps = (XmlElement)properties.FirstChild;
			XmlElement activity = XMLNodeUtilities.GetElement(localProps, ElementName, "http://jabber.org/protocol/activity");

			this.Text = string.Empty;
			// Resetting through the property also resets the specific activity.
			this.GeneralActivity = GeneralActivityType.unused;
			if (activity.HasChildNodes == true)
			{
				foreach (XmlElement elem in activity.ChildNodes)
				{
					try
					{
						// Each child is tried as a general activity. The last recognised one wins,
						// and unrecognised names such as "text" are skipped by the catch.
						this.GeneralActivity = (GeneralActivityType)Enum.Parse(GENERAL_ACTIVITY_TYPE, elem.Name);
						foreach (XmlElement sElem in elem.ChildNodes)
						{
							try
							{
								this.SpecificActivity = (SpecificActivityType)Enum.Parse(SPECIFIC_ACTIVITY_TYPE, sElem.Name);
							}
							catch (ArgumentException)
							{
								// the element name is not supported specific activity
							}
						}
					}
					catch (ArgumentException)
					{
						// the element name is not supported general activity
					}
				}
				// The text child is looked up separately from the activity children parsed above.
				XmlElement txt = XMLNodeUtilities.GetElement(activity, "text", string.Empty);
				if (txt != null)
				{
					Text = txt.InnerText;
				}
			}
		}

		private GeneralActivityType _generalActivity = GeneralActivityType.unused;
		private SpecificActivityType _specificActivity = SpecificActivityType.unused;
		private string _specificActivityText = string.Empty;

		/// <summary>
		/// Constants for general activity types
		/// </summary>
		public enum GeneralActivityType { doing_chores, drinking, eating, exercising, grooming, having_appointment, inactive, relaxing, talking, traveling, undefined, working, unused };

		/// <summary>
		/// Constants for specific activity types
		/// </summary>
		public enum SpecificActivityType
		{
			at_the_spa, brushing_teeth, buying_groceries, cleaning, coding, commuting, cooking, cycling, dancing, day_off, doing_maintenance, doing_the_dishes,
			doing_the_laundry, driving, fishing, gaming, gardening, getting_a_haircut, going_out, hanging_out, having_a_beer, having_a_snack, having_breakfast,
			having_coffee, having_dinner, having_lunch, having_tea, hiding, hiking, in_a_car, in_a_meeting, in_real_life, jogging, on_a_bus, on_a_plane, on_a_train,
			on_a_trip, on_the_phone, on_vacation, on_video_phone, other, partying, playing_sports, praying, reading, rehearsing, running, running_an_errand,
			scheduled_holiday, shaving, shopping, skiing, sleeping, smoking, socializing, studying, sunbathing, swimming, taking_a_bath, taking_a_shower,
			thinking, walking, walking_the_dog, watching_a_movie, watching_tv, working_out, writing,
			unused
		};
	}
}
