/*
 * Models a jabber:iq:last result: free display text plus an idle time in seconds, which is held as
 * a double. GetProperties writes both into the query element under the iq node, and SetProperties
 * reads them back from it. Both expect the properties node to already contain an iq element with a
 * query child.
 */
using System;
using System.Diagnostics;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Last
{
  /// <summary>
  /// The response looks like this:
  /// 
  /// <iq type='result' id='last1'>
  /// <query xmlns='jabber:iq:last' seconds='903'>
  /// I'm programming in C#...
  /// </query>
  /// </iq>
  /// 
  /// </summary>
  public class LastResponse : IQResultPacket
  {
    public LastResponse()
      : base("jabber:iq:last")		//No query format
    {
      _display = string.Empty;
    }

    public LastResponse(LastRequest req)
      : base("jabber:iq:last", req)		//No query format
    {
      _display = string.Empty;
    }

    public LastResponse(JabberID To, JabberID from)
      : base("jabber:iq:last")
    {
      _display = string.Empty;

      From = from;
      // The parameter named To hides the property, so this. is needed; without it the parameter
      // would just be assigned to itself.
      this.To = To;
    }

    public LastResponse(JabberID from, string DurationInSeconds, string DisplayData)
      : base("jabber:iq:last")		//No query format
    {
      _display = string.Empty;

      From = from;
      // This goes through the string Seconds setter, so "903" becomes 903.0, while text that does
      // not parse, such as "abc", leaves the value at 0.
      Seconds = DurationInSeconds;
      Display = DisplayData;
    }

    public override void GetProperties(XmlNode properties)
    {
      base.GetProperties(properties);

      XmlElement iqNode = properties["iq"];
      XmlElement queryNode = iqNode["query"];

      queryNode.SetElementTextDontRemove(_display);
      // The seconds attribute is written from the double, so 903.0 is written as "903".
      XMLNodeUtilities.SetAttribute(queryNode, "seconds", _seconds.ToString());
    }

    public override void SetProperties(XmlNode properties)
    {
      base.SetProperties(properties);

      XmlElement queryNode = properties["iq"]["query"];

      _display = queryNode.GetNodeText();
      // The seconds attribute is read back as a double, so the value written by GetProperties
      // comes back as the number it was.
      _seconds = queryNode.GetDoubleAttribute("seconds");
    }

    #region Fields
    private string _display;
    private double _seconds;
    #endregion

    #region Properties

    public string Display
    {
      [DebuggerStepThrough]
      get { return _display; }
      [DebuggerStepThrough]
      set { _display = value; }
    }

    /// <summary>
    /// Mainly kept for backwards compatability
    /// </summary>
    [Obsolete]
    public string Seconds
    {
      [DebuggerStepThrough]
      get { return _seconds.ToString(); }
      [DebuggerStepThrough]
      set { if (!XMLNodeUtilities.TryParseDouble(value, out _seconds)) { _seconds = 0; } }
    }

    public double SecondsDbl
    {
      get { return _seconds; }
      set { _seconds = value; }
    }
    #endregion    
  }
}
