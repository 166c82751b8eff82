/*
 * Builds and parses jabber:iq:time result packets that carry a UTC stamp, a time zone name and a
 * display string. Constructors without explicit values fill these from the local clock through
 * PopulateTimeInformation; constructors that take utc, tz and display strings store them as given.
 * GetProperties and SetProperties first let the base class handle the packet, then write or read
 * the three values as children of the iq's query element. UTCDateTime parses the stored stamp back
 * into a DateTime.
 */
using System;
using System.Diagnostics;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Time
{
    /// <summary>    
    /// Helper class for advanced time/date rendering between Client/Server over draretro    
    /// </summary>
    /// <example>
    /// TimeResponse response = new TimeResponse(inboundRequest);
    /// server_connection.WriteLine(response);
    /// </example>    
    public sealed class TimeResponse : IQResultPacket
    {
        #region Private Fields
        private string _utc;
        private string _tz;
        private string _display;
        #endregion

        #region Constructors
        public TimeResponse() : base( "jabber:iq:time" )
		{
			this.PopulateTimeInformation();
		}

		public TimeResponse( TimeRequest request ) : base( "jabber:iq:time", request )
		{
			this.PopulateTimeInformation();
		}

		public TimeResponse( JabberID to, JabberID from ) : base( "jabber:iq:time" )
		{
			this.To		= to;
			this.From	= from;

			this.PopulateTimeInformation();
		}

		public TimeResponse( JabberID to, string utc, string tz, string display ) : base( "jabber:iq:time" )
		{
			this.To			= to;
			this.RawTime	= utc;
			this.Timezone	= tz;
			this.Display	= display;
		}

		public TimeResponse( JabberID to, JabberID from, string utc, string tz, string display ) : base( "jabber:iq:time" )
        {
            this.To = to;
            this.From = from;
            this.RawTime = utc;
            this.Timezone = tz;
            this.Display = display;
		}
        #endregion

		#region Public Methods
		/// <summary>
		/// Returns a new response, which the default constructor fills with the current time.
		/// </summary>
		public override Packet CreateInstance()
		{
			return new TimeResponse();
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			// Assumes the base call produced iq and query elements; if either is missing, the
			// chained indexer returns null.
			XmlElement ele			= properties["iq"]["query"];
			XMLNodeUtilities.SetElementText(ele,"utc",this._utc,"jabber:iq:time");			
			XMLNodeUtilities.SetElementText(ele,"tz",this._tz,"jabber:iq:time");
			XMLNodeUtilities.SetElementText(ele,"display",this._display,"jabber:iq:time");
		}

		public void PopulateTimeInformation()
		{
			DateTime dt				= DateTime.UtcNow;

			DateTime dtLocal		= dt.ToLocalTime();
			// The stamp is eight date digits, a literal T, then HH:mm:ss: 17 characters in total,
			// the layout UTCDateTime expects.
			this._utc				= string.Format("{0}T{1}",XmlConvert.ToString(dt, "yyyyMMdd"), XmlConvert.ToString(dt, "HH:mm:ss"));
			// The standard-time name is used even while daylight saving is in effect.
			this._tz				= System.TimeZone.CurrentTimeZone.StandardName;
			// The display text is local time in the current culture's default format.
			this._display			= dtLocal.ToString();
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

			// Reads the three values from the same query element that GetProperties writes. A
			// missing child element yields a null element, which is passed to GetNodeText.
			XmlElement ele			= properties["iq"]["query"];
			this._utc = XMLNodeUtilities.GetNodeText(ele["utc"]);
			this._tz = XMLNodeUtilities.GetNodeText(ele["tz"]);
			this._display = XMLNodeUtilities.GetNodeText(ele["display"]);
		}
		#endregion

        #region Public Properties
		public string Display
		{
			[DebuggerStepThrough]
			get
			{
				return this._display;
			}
			[DebuggerStepThrough]
			set
			{
				this._display = value;
			}
		}

		public string RawTime
		{
			[DebuggerStepThrough]
			get
			{
				return this._utc;
			}
			[DebuggerStepThrough]
			set
			{
				this._utc = value;
			}
		}

		public string Timezone
		{
			[DebuggerStepThrough]
			get
			{
				return this._tz;
			}
			[DebuggerStepThrough]
			set
			{
				this._tz = value;
			}
		}

		public DateTime UTCDateTime
		{
			get
			{
                // The offsets follow the 17-character stamp: year at 0–3, month at 4–5, day at
                // 6–7, the T at 8 skipped, hour at 9–10, minute at 12–13 and second at 15–16, with
                // the colons at 11 and 14 skipped. A shorter or differently laid out RawTime makes
                // Substring or Convert throw. The result has DateTimeKind.Unspecified.
                string subject = this.RawTime;
                int year = Convert.ToInt32(subject.Substring(0, 4));
                int mon = Convert.ToInt32(subject.Substring(4, 2));
                int day = Convert.ToInt32(subject.Substring(6, 2));
                int hour = Convert.ToInt32(subject.Substring(9, 2));
                int min = Convert.ToInt32(subject.Substring(12, 2));
                int sec = Convert.ToInt32(subject.Substring(15, 2));
                return new DateTime(year, mon, day, hour, min, sec);
			}
		}
        #endregion
    }
}
