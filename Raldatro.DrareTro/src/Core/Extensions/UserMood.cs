using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
    [AsynchronousPacketExtension(false, true, false)]
    public class UserMood : PacketExtension
    {
        #region Constant Fields

        private const string ElementName = "mood";

        #endregion

        #region Fields

        /// <summary>
        /// Cached enum Type, used by Enum.GetName when writing and by Enum.Parse when reading.
        /// </summary>
        private static readonly Type MOOD_TYPE = typeof(MoodType);
        #endregion

        #region Constructors

        public UserMood()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A new instance holds the enum's zero value, afraid, not undefined, so PostGetProperties
        /// writes an afraid element unless Mood is set first or PostSetProperties has reset it.
        /// </summary>
        public MoodType Mood { get; set; }

        public string Text { get; set; }

        #endregion

        #region Overriding Methods

        public override object Clone()
        {
            // --
            // Clone
            // --
            return new UserMood {Mood = Mood, Text = Text, Priority=Priority};
        }

        public override bool ContainedInXML(XmlDocument packetXML)
        {
            // Searches the whole document at any depth, so a mood element anywhere in the packet
            // counts.
            return packetXML.GetElementsByTagName(ElementName, "http://jabber.org/protocol/mood").Count > 0;
        }

        public override PacketExtension CreateInstance()
        {
            return new UserMood();
        }

        public override void PostGetProperties(XmlNode properties)
        {
            var xMoodSetNode = (XmlElement) properties.FirstChild;

            XmlElement moodElement = xMoodSetNode.GetCreateElement(ElementName, "http://jabber.org/protocol/mood", true);

            // undefined marks no mood, so in that case only the mood element and any text are
            // written. Enum.GetName returns the member name as declared, so in_awe becomes an
            // in_awe element.
            if (Mood != MoodType.undefined)
            {
                moodElement.GetCreateElement(
                    Enum.GetName(MOOD_TYPE, Mood), "http://jabber.org/protocol/mood", true);
            }

            // A null Text writes no text element, while an empty string still writes an empty one.
            if (moodElement != null && Text != null) moodElement.GetCreateElement("text", "http://jabber.org/protocol/mood", true).InnerText = Text;
        }

        public override void PostSetProperties(XmlNode properties)
        {
            // --
            // Just let it throw null argument or incorrect type argument if any
            // --
            var xMoodSetNode = (XmlElement) properties.FirstChild;
            XmlElement xMoodElement = xMoodSetNode.GetElement(ElementName, "http://jabber.org/protocol/mood");
            // Both properties are reset before reading, so values from an earlier load never
            // survive when the mood element or its children are absent.
            this.Text = string.Empty;
            this.Mood = MoodType.undefined;

            // --
            // Looping throught to find last
            // --
            if (xMoodElement != null && xMoodElement.HasChildNodes)
            {
                // Every child is tried as a mood name and the last parseable one wins. The text
                // child and any unknown name fail Enum.Parse with ArgumentException, which is
                // swallowed and leaves the previous value. The two-argument Enum.Parse is
                // case-sensitive, so Happy does not match happy.
                foreach (XmlElement childElement in xMoodElement.ChildNodes)
                {
                    try
                    {
                        this.Mood = (MoodType) Enum.Parse(MOOD_TYPE, childElement.Name);
                    }
                    catch (InvalidCastException)
                    {
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                // Without a text element, Text stays the empty string set above, not null.
                XmlElement xText = xMoodElement.GetElement("text", "http://jabber.org/protocol/mood");
                if (xText != null)
                {
                    this.Text = xText.InnerText;
                }
                
            }
            // --
        }

        #endregion

        #region Nested type: MoodType

        public enum MoodType
        {
            afraid,
            amazed,
            /// <summary>
            /// Angry
            /// </summary>
            angry,
            /// <summary>
            /// Amorous
            /// </summary>
            amorous,
            annoyed,
            anxious,
            aroused,
            ashamed,
            bored,
            brave,
            calm,
            cautious,
            cold,
            confident,
            confused,
            contemplative,
            contented,
            cranky,
            crazy,
            creative,
            curious,
            dejected,
            depressed,
            disappointed,
            disgusted,
            dismayed,
            distracted,
            embarrassed,
            envious,
            excited,
            flirtatious,
            frustrated,
            grumpy,
            guilty,
            happy,
            hopeful,
            hot,
            humbled,
            humiliated,
            hungry,
            hurt,
            impressed,
            in_awe,
            in_love,
            indignant,
            interested,
            intoxicated,
            invincible,
            jealous,
            lonely,
            lucky,
            mean,
            moody,
            nervous,
            neutral,
            offended,
            outraged,
            playful,
            proud,
            relaxed,
            relieved,
            remorseful,
            restless,
            sad,
            sarcastic,
            serious,
            shocked,
            shy,
            sick,
            sleepy,
            spontaneous,
            stressed,
            strong,
            surprised,
            thankful,
            thirsty,
            tired,
            undefined,
            weak,
            worried
        }

        #endregion
    }
}
