/*
 * Holds nine display settings for logged traffic: flags for messages, presences and IQs, flags for
 * the resource and domain parts of the from and to JIDs, a flag for an XML tooltip, and a date
 * format string. The parameterless constructor chains to the full one with defaults: all three
 * stanza kinds on, both resource flags off, both domain flags on, SortableDateFormat, and the
 * tooltip off. Each property reads or writes exactly one field, with no checks and no change
 * notification.
 */
namespace Raldatro.DrareTro.Administration.Client.Controls
{
    public class LoggingDisplayFilter
    {
        /// <summary>
        /// Custom pattern with zero-padded parts and the 24-hour clock, so most-significant-first text
        /// order matches time order.
        /// </summary>
        public const string SortableDateFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Standard .NET specifier "g" gives a short date with a short time, laid out by the
        /// current culture, so unlike SortableDateFormat its text order need not follow time order.
        /// </summary>
        public const string DefaultDateFormat = "g";
        /// <summary>
        /// Standard specifier "f" gives the culture's long date followed by a short time.
        /// </summary>
        public const string ShortDateFormat = "f";
        /// <summary>
        /// Standard specifier "F" gives the culture's long date followed by a long time with
        /// seconds.
        /// </summary>
        public const string LongDateFormat = "F";

        bool _messages;
        bool _presences;
        bool _iqs;

        bool _fromJIDResource;
        bool _fromJIDDomain;

        bool _toJIDResource;
        bool _toJIDDomain;

        bool _xmlTooltip;

        /// <summary>
        /// May hold one of the constants above or any other format string.
        /// </summary>
        string _dateFormat;

        /// <summary>
        /// Constructor
        /// </summary>
        public LoggingDisplayFilter()
            : this(true, true, true, false, true, false, true, SortableDateFormat, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LoggingDisplayFilter(bool messages,
            bool presences,
            bool iqs,
            bool fromJIDResource,
            bool fromJIDDomain,
            bool toJIDResource,
            bool toJIDDomain,
            string dateFormat,
            bool xmlTooltip)
        {
            this._messages = messages;
            this._presences = presences;
            this._iqs = iqs;
            this._fromJIDResource = fromJIDResource;
            this._fromJIDDomain = fromJIDDomain;
            this._toJIDResource = toJIDResource;
            this._toJIDDomain = toJIDDomain;
            // The format string is stored as given; null or an invalid pattern is not rejected
            // here.
            this._dateFormat = dateFormat;
            this._xmlTooltip = xmlTooltip;
        }

        /// <summary>
        /// Messages
        /// </summary>
        public bool Messages
        {
            get { return _messages; }
            set { _messages = value; }
        }

        /// <summary>
        /// Presences
        /// </summary>
        public bool Presences
        {
            get { return _presences; }
            set { _presences = value; }
        }

        /// <summary>
        /// IQs
        /// </summary>
        public bool IQs
        {
            get { return _iqs; }
            set { _iqs = value; }
        }

        /// <summary>
        /// FromJIDResource
        /// </summary>
        public bool FromJIDResource
        {
            get { return _fromJIDResource; }
            set { _fromJIDResource = value; }
        }

        /// <summary>
        /// FromJIDDomain
        /// </summary>
        public bool FromJIDDomain
        {
            get { return _fromJIDDomain; }
            set { _fromJIDDomain = value; }
        }

        /// <summary>
        /// ToJIDResource
        /// </summary>
        public bool ToJIDResource
        {
            get { return _toJIDResource; }
            set { _toJIDResource = value; }
        }

        /// <summary>
        /// ToJIDDomain
        /// </summary>
        public bool ToJIDDomain
        {
            get { return _toJIDDomain; }
            set { _toJIDDomain = value; }
        }

        /// <summary>
        /// DateFormat
        /// </summary>
        public string DateFormat
        {
            get { return _dateFormat; }
            set { _dateFormat = value; }
        }

        /// <summary>
        /// XmlTooltip
        /// </summary>
        public bool XmlTooltip
        {
            get { return _xmlTooltip; }
            set { _xmlTooltip = value; }
        }

    }
}
