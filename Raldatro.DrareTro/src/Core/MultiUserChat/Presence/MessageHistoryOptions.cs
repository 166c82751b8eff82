using System;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.Presence
{
  /// <summary>
  /// Represents the options associated with history for a multi-user chat room.
  /// </summary>
  public class MessageHistoryOptions : IPersistable
  {
    public const int NOVALUE = -1;
    /// <summary>
    /// This is an instance field, not a constant, so it cannot be used in a switch case or as a
    /// default parameter value.
    /// </summary>
    public readonly DateTime NODATEVALUE = DateTime.MinValue;

    /// from jabber.org
    /// 
    /// 6.2 Chat History Options
    /// To avoid being flooded with discussion history when joining a room, users may request that an amount of history be included in the response. The information included in the 
    /// <history/>
    ///  element is only advisory; the service MAY modify or disregard the history according to local service policies.
    /// 
    /// Example 24. Requesting approximately one hour of chat history (with maxstanzas='0')
    /// <presence
    ///     from='hag66@shakespeare.lit/pda'
    ///     id='n13mt3l'
    ///     to='coven@chat.shakespeare.lit/thirdwitch'>
    ///   <x xmlns='http://jabber.org/protocol/muc'>
    ///     <history maxstanzas='0' seconds='3600'/>
    ///   </x>
    /// </presence>
    /// 
    /// Example 25. Room returns no history
    /// <presence
    ///     from='coven@chat.shakespeare.lit/thirdwitch'
    ///     id='n13mt3l'
    ///     to='hag66@shakespeare.lit/pda'/>


    public MessageHistoryOptions()
    {
      // The numeric fields are already NOVALUE from their initializers; only the date needs
      // setting here.
      _since = NODATEVALUE;
      _useSince = false;
    }

    #region IPersistable Members

    public void GetProperties(XmlNode Properties)
    {
      // The history element is fetched or created under Properties, so calling this more than once
      // updates a single element.
      XmlElement node = ((XmlElement)Properties).GetCreateElement("history", "http://jabber.org/protocol/muc", true);

      // NOVALUE becomes an empty string; this code relies on SetAttribute treating an empty value
      // as no attribute.
      XMLNodeUtilities.SetAttribute(node, "maxchars", GetString(_maxChars));
      XMLNodeUtilities.SetAttribute(node, "maxstanzas", GetString(_maxStanzas));
      XMLNodeUtilities.SetAttribute(node, "seconds", GetString(_seconds));

      if (_useSince)
      {
        // _since is held in UTC but converted to local time before formatting; keep this
        // consistent with the ToDateTime call in SetProperties.
        XMLNodeUtilities.SetAttribute(node, "since", WConvert.ToJabberDateTime(_since.ToLocalTime(), false));
      }
      else
      {
        XMLNodeUtilities.SetAttribute(node, "since", string.Empty);
      }

      // If every value was unset, the empty history element is removed so no empty element is
      // sent.
      if (!node.HasAttributes)
      {
        node.ParentNode.RemoveChild(node);
      }
    }

    /// <summary>
    /// Turns NOVALUE (-1) into an empty string; any other value, including 0, is written as a
    /// number, so maxstanzas='0' still goes out.
    /// </summary>
    public static string GetString(int val)
    {
      if (val == NOVALUE)
      {
        return string.Empty;
      }

      return val.ToString();
    }

    public void SetProperties(XmlNode Properties)
    {
      XmlElement node = Properties["history"];

      // Resets every option first, so attributes missing from the incoming node come back as
      // NOVALUE or unset.
      _maxChars = NOVALUE;
      _maxStanzas = NOVALUE;
      _seconds = NOVALUE;
      _since = NODATEVALUE;
      _useSince = false;

      // A missing history element, or one with no attributes, leaves all the defaults in place.
      if (node != null && node.HasAttributes)
      {
        if (node.HasAttribute("maxchars"))
        {
          _maxChars = node.GetIntegerAttribute("maxchars");
        }

        if (node.HasAttribute("maxstanzas"))
        {
          _maxStanzas = node.GetIntegerAttribute("maxstanzas");
        }

        if (node.HasAttribute("seconds"))
        {
          _seconds = node.GetIntegerAttribute("seconds");
        }

        if (node.HasAttribute("since"))
        {
          // Any since attribute that is present turns the since value on, even when it is empty.
          _since = WConvert.ToDateTime(node.GetAttribute("since"), false);
          _useSince = true;
        }
      }
    }
    #endregion

    #region Fields
    private int _maxChars = NOVALUE;
    private int _maxStanzas = NOVALUE;
    private int _seconds = NOVALUE;
    private DateTime _since;
    private bool _useSince = false;
    #endregion

    #region Properties

    public int MaxChars
    {
      get { return _maxChars; }
      set { _maxChars = value; }
    }

    public int MaxStanzas
    {
      get { return _maxStanzas; }
      set { _maxStanzas = value; }
    }

    public int Seconds
    {
      get { return _seconds; }
      set { _seconds = value; }
    }

    /// <summary>
    /// Setting either Since property also sets UseSinceValue to true.
    /// </summary>
    public DateTime SinceLocalTime
    {
      get { return _since.ToLocalTime(); }
      set
      {
        _useSince = true;
        // The value is stored as UTC; SinceUTC returns it without conversion.
        _since = value.ToUniversalTime();
      }
    }

    public DateTime SinceUTC
    {
      get { return _since; }
      set
      {
        _useSince = true;
        _since = value;
      }
    }

    /// <summary>
    /// Setting this to false keeps the stored date but stops it being written.
    /// </summary>
    public bool UseSinceValue
    {
      get { return _useSince; }
      set { _useSince = value; }
    }

    public XmlDocument XMLSkeleton
    {
      get
      {
        XmlDocument doc = new XmlDocument();
        doc.AppendChild(doc.CreateElement("history"));

        return doc;
      }
    }
    #endregion

  }
}
