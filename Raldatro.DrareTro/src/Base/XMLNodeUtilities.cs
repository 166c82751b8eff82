/*
 * Helpers for reading and writing values on System.Xml elements and for cutting whole packets out
 * of a raw XML character stream. The attribute and element getters parse text and fall back to a
 * default (zero, false, an empty JID or a caller value) when the text is missing or does not
 * parse. Most setters remove the attribute or child when given an empty value, so reading an
 * absent item back yields that default. The string scanners work on offsets: GetPacketStartIndex
 * finds a '<', GetNodeName reads the name after it, and each ParseAs method tries one kind of
 * packet at a start index, returning its text in XMLPacket and the index just past it in EndIndex.
 */
namespace Raldatro.DrareTro.Base
{
    using System;
    using System.Globalization;
    using System.Xml;

    public static class XMLNodeUtilities
    {
        /// <summary>
        /// Space, tab, carriage return and line feed, the four characters XML treats as whitespace;
        /// IsXMLWhiteSpace checks membership in this array, so its contents decide what
        /// IsAllXMLWhitespace accepts.
        /// </summary>
        public static char[] XML_WHITESPACE = new char[] { ' ', '\t', '\r', '\n' };

        /// <summary>
        /// Returns the closing tag without its leading '&lt;', e.g. "message" gives "/message&gt;";
        /// ParseAsNode searches for this text, so a match sits at the '/' and adding its length
        /// lands just past the '&gt;'.
        /// </summary>
        public static string BuildClosingNodeTag(string NodeName)
        {
            return ("/" + NodeName + ">");
        }

        /// <summary>
        /// Scans from StartIndex and returns the index of the first character that cannot be part
        /// of a node name; GetNodeName uses it as the exclusive end of the name.
        /// </summary>
        public static int FindEndOfNodeName(string DataToParse, int StartIndex)
        {
            int length = DataToParse.Length;
            for (int i = StartIndex; i < length; i++)
            {
                // A colon stays in the name only from index 2 onward, so "<stream:stream" keeps
                // its prefix, while a colon at index 0 or 1 ends the name.
                char c = DataToParse[i];
                // Characters such as '-', '_' and '.' are part of the name as well.
                if (!char.IsLetterOrDigit(c) && (c != '-') && (c != '_') && (c != '.') && (!c.Equals(':') || (i <= 1)))
                {
                    return i;
                }
            }
            // Zero means no terminating character was found before the end of the string; callers
            // treat a zero end index as no name.
            return 0;
        }

        public static bool GetBooleanAttribute(XmlElement parent, string attribName)
        {
            return GetBooleanAttribute(parent, attribName, false);
        }

        /// <summary>
        /// XmlElement.GetAttribute gives an empty string for a missing attribute, which
        /// bool.TryParse rejects, so absent and malformed values both yield defaultValue; "true"
        /// and "False" parse in any letter case.
        /// </summary>
        public static bool GetBooleanAttribute(XmlElement parent, string attribName, bool defaultValue)
        {
            bool value;
            if (TryParseBool(parent.GetAttribute(attribName), out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Passes the single flag both as the clear-children and the clear-attributes choice.
        /// </summary>
        public static XmlElement GetCreateElement(this XmlElement parent, string elementName, string namespaceURI, bool clearChildrenAndAttributes)
        {
            return GetCreateElement(parent, elementName, namespaceURI, clearChildrenAndAttributes, clearChildrenAndAttributes);
        }

        /// <summary>
        /// Returns the first child element with this qualified name and namespace, appending a new
        /// empty one when none exists; a newly created element is returned as is, while an existing
        /// one is optionally emptied and then given an xmlns attribute equal to namespaceURI.
        /// </summary>
        public static XmlElement GetCreateElement(this XmlElement parent, string elementName, string namespaceURI, bool clearChildren, bool clearAttributes)
        {
            XmlElement element = GetElement(parent, elementName, namespaceURI);
            if (element == null)
            {
                element = parent.OwnerDocument.CreateElement(elementName, namespaceURI);
                parent.AppendChild(element);
                return element;
            }
            try
            {
                if (clearChildren && element.HasChildNodes)
                {
                    // Each pass removes the current first child and re-reads FirstChild, so the
                    // loop ends once the child list is empty.
                    for (XmlNode node = element.FirstChild; node != null; node = element.FirstChild)
                    {
                        element.RemoveChild(element.FirstChild);
                    }
                }
                if (clearAttributes)
                {
                    // Attributes are removed from index 0 until none remain, which also drops an
                    // existing xmlns attribute before it is set again below.
                    while (element.HasAttributes)
                    {
                        element.RemoveAttributeAt(0);
                    }
                }
                element.SetAttribute("xmlns", namespaceURI);
            }
            catch (Exception exception)
            {
                // A failure while clearing or setting xmlns is only traced; the element, possibly
                // partly cleared, is still returned.
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    Raldatro.Trace.WTrace.TraceError(exception.ToString(), typeof(XMLNodeUtilities));
                }
            }
            return element;
        }

        /// <summary>
        /// Parses through TryParseDouble with the invariant culture and thousands separators;
        /// missing or unparseable text gives 0.0.
        /// </summary>
        public static double GetDoubleAttribute(this XmlElement parent, string attribName)
        {
            double value;
            if (TryParseDouble(parent.GetAttribute(attribName), out value))
            {
                return value;
            }
            return 0.0;
        }

        /// <summary>
        /// Compares node.Name, the qualified name including any prefix, so "x:destroy" does not
        /// match "destroy" even in the same namespace; non-element nodes are skipped and the first
        /// match wins.
        /// </summary>
        public static XmlElement GetElement(this XmlElement parent, string elementName, string namespaceURI)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if ((node.NodeType == XmlNodeType.Element) && (node.Name.Equals(elementName) && node.NamespaceURI.Equals(namespaceURI)))
                {
                    return (XmlElement)node;
                }
            }
            return null;
        }

        /// <summary>
        /// Float counterpart of GetDoubleAttribute, with the same invariant-culture parsing and 0
        /// on failure.
        /// </summary>
        public static float GetFloatAttribute(XmlElement parent, string attribName)
        {
            float value;
            if (TryParseFloat(parent.GetAttribute(attribName), out value))
            {
                return value;
            }
            return 0f;
        }

        /// <summary>
        /// Uses int.TryParse with the current culture; an absent attribute reads as 0, the same as
        /// an explicit "0".
        /// </summary>
        public static int GetIntegerAttribute(this XmlElement parent, string attribName)
        {
            int value;
            if (TryParseInt(parent.GetAttribute(attribName), out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>
        /// Differs only in returning defaultValue instead of 0, so a caller can choose a value such
        /// as -1 for an absent or malformed attribute.
        /// </summary>
        public static int GetIntegerAttribute(this XmlElement parent, string attribName, int defaultValue)
        {
            int value;
            if (TryParseInt(parent.GetAttribute(attribName), out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Falls back to JabberID.Empty whenever JabberID.TryParse reports failure.
        /// </summary>
        public static JabberID GetJIDAttribute(XmlElement parent, string attribName)
        {
            JabberID id;
            if (JabberID.TryParse(parent.GetAttribute(attribName), out id))
            {
                return id;
            }
            return JabberID.Empty;
        }

        /// <summary>
        /// Long counterpart of GetIntegerAttribute, parsed with the current culture and returning 0
        /// on failure.
        /// </summary>
        public static long GetLongAttribute(XmlElement parent, string attribName)
        {
            long value;
            if (TryParseLong(parent.GetAttribute(attribName), out value))
            {
                return value;
            }
            return 0L;
        }

        /// <summary>
        /// Reads the name of the first tag in the string, starting at its first '&lt;'; the name
        /// end index is discarded.
        /// </summary>
        public static string GetNodeName(string XML)
        {
            int NameEndingIndex = 0;
            return GetNodeName(XML, GetPacketStartIndex(XML), ref NameEndingIndex);
        }

        /// <summary>
        /// StartIndex points at the '&lt;' and the name starts one character later. Example: for
        /// "&lt;message to='a'&gt;" with StartIndex 0, the scan from 1 stops at the space at 8, so
        /// NameEndingIndex is 8 and the result is Substring(1, 7), "message". With no terminator
        /// the end index is 0 and the empty string is returned.
        /// </summary>
        public static string GetNodeName(string DataToParse, int StartIndex, ref int NameEndingIndex)
        {
            NameEndingIndex = FindEndOfNodeName(DataToParse, StartIndex + 1);
            if (NameEndingIndex == 0)
            {
                return string.Empty;
            }
            return DataToParse.Substring(StartIndex + 1, (NameEndingIndex - StartIndex) - 1);
        }

        /// <summary>
        /// The XmlAttribute overloads return the attribute's Value and the XmlNode overloads return
        /// InnerText; both give the default for a null node, so the result of an indexer lookup
        /// that found nothing can be passed straight in.
        /// </summary>
        public static string GetNodeText(XmlAttribute node)
        {
            return GetNodeText(node, string.Empty);
        }

        public static string GetNodeText(this XmlNode node)
        {
            return GetNodeText(node, string.Empty);
        }

        public static string GetNodeText(XmlAttribute node, string defaultValue)
        {
            if (node == null)
            {
                return defaultValue;
            }
            return node.Value;
        }

        /// <summary>
        /// InnerText joins the text of all descendants, so any markup inside the node is dropped
        /// from the result.
        /// </summary>
        public static string GetNodeText(XmlNode node, string defaultValue)
        {
            if (node == null)
            {
                return defaultValue;
            }
            return node.InnerText;
        }

        /// <summary>
        /// Returns -1 when the data holds no '&lt;'.
        /// </summary>
        public static int GetPacketStartIndex(string DataToParse)
        {
            return DataToParse.IndexOf("<");
        }

        /// <summary>
        /// Returns the empty string, not null, for a missing attribute.
        /// </summary>
        public static string GetStringAttribute(this XmlElement parent, string attribName)
        {
            return parent.GetAttribute(attribName);
        }

        /// <summary>
        /// An empty string yields true, since no character fails the check; a null string throws on
        /// ToCharArray.
        /// </summary>
        public static bool IsAllXMLWhitespace(string s)
        {
            foreach (char ch in s.ToCharArray())
            {
                if (!IsXMLWhiteSpace(ch))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsXMLWhiteSpace(char ch)
        {
            return (Array.IndexOf<char>(XML_WHITESPACE, ch, 0, XML_WHITESPACE.Length) >= 0);
        }

        /// <summary>
        /// Tries to cut one complete element starting at the '&lt;' at StartIndex. EndIndex is both
        /// input and output: when 0 on entry a self-closing tag is returned at once, and when above
        /// 0 the closing-tag search resumes from it instead of from the end of the name. On success
        /// XMLPacket spans from StartIndex to just past the matching closing tag; on false neither
        /// EndIndex nor XMLPacket is changed.
        /// </summary>
        public static bool ParseAsNode(string DataString, int StartIndex, ref int EndIndex, ref string XMLPacket)
        {
            int NameEndingIndex = 0;
            string nodeName = GetNodeName(DataString, StartIndex, ref NameEndingIndex);
            if (NameEndingIndex != 0)
            {
                // The '>' ending the opening tag; the index < 1 test also covers -1 when the
                // opening tag is incomplete.
                int index = DataString.IndexOf(">", NameEndingIndex);
                if (index < 1)
                {
                    return false;
                }
                if (EndIndex == 0)
                {
                    // Example: for "<a/>" at 0 the name ends at 2, '>' is at 3 and the character
                    // before it is '/', so the packet is the four characters "<a/>" and EndIndex
                    // becomes 4.
                    char ch = DataString[index - 1];
                    if (ch.Equals('/'))
                    {
                        XMLPacket = DataString.Substring(StartIndex, ((index - StartIndex) + 1));
                        EndIndex = index + 1;
                        return true;
                    }
                }
                string closingTag = BuildClosingNodeTag(nodeName);
                int startIndex = NameEndingIndex;
                if (EndIndex > 0)
                {
                    startIndex = EndIndex;
                }
                // Same-named elements nested inside are skipped, so the matching closing tag is used.
                int closingTagIndex = FindMatchingClosingTag(DataString, nodeName, closingTag, startIndex);
                // Example: "<a><a>x</a></a>" at 0 searches "/a>" from 2; the inner "<a" at 3
                // raises the depth, so the first "/a>" at 8 is passed over and the one at 12
                // matches, giving EndIndex 15 and the whole string as the packet.
                if (closingTagIndex != -1)
                {
                    EndIndex = closingTagIndex + closingTag.Length;
                    XMLPacket = DataString.Substring(StartIndex, EndIndex - StartIndex);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the closing-tag text that balances the element opened before
        /// searchIndex, or -1. Each loop step either consumes an opening "&lt;name" that comes
        /// before the current close candidate, or consumes the close candidate itself.
        /// </summary>
        private static int FindMatchingClosingTag(string DataString, string nodeName, string closingTag, int searchIndex)
        {
            int depth = 0;
            int close = DataString.IndexOf(closingTag, searchIndex);
            while (close != -1)
            {
                int open = DataString.IndexOf("<" + nodeName, searchIndex);
                // An opening tag counts only if its name ends exactly after nodeName, so "<ab" is
                // skipped when looking for "a", and a self-closing nested tag adds no depth
                // because it has no closing tag.
                if ((open != -1) && (open < close))
                {
                    searchIndex = open + 1 + nodeName.Length;
                    if (FindEndOfNodeName(DataString, open + 1) == searchIndex)
                    {
                        int tagEnd = DataString.IndexOf(">", searchIndex);
                        if (!DataString[tagEnd - 1].Equals('/'))
                        {
                            depth++;
                        }
                    }
                }
                else if (depth == 0)
                {
                    // No earlier opening tag remains and nothing is nested, so this close
                    // candidate is the match.
                    return close;
                }
                else
                {
                    // A closing tag that belongs to a nested element lowers the depth and moves
                    // the search past it to the next candidate.
                    depth--;
                    searchIndex = close + closingTag.Length;
                    close = DataString.IndexOf(closingTag, searchIndex);
                }
            }
            return -1;
        }

        /// <summary>
        /// Accepts a processing instruction or XML declaration only when the first "&lt;?" in the
        /// whole string is at startIndex; the packet runs through the first "?&gt;" after it.
        /// </summary>
        public static bool ParseAsPreProcessor(string datastring, int startIndex, ref int EndIndex, ref string XMLPacket)
        {
            if (datastring.IndexOf("<?") != startIndex)
            {
                return false;
            }
            int index = datastring.IndexOf("?>", startIndex);
            if (index == -1)
            {
                return false;
            }
            int length = "?>".Length;
            XMLPacket = datastring.Substring(startIndex, ((index + length) - startIndex));
            EndIndex = index + length;
            return true;
        }

        /// <summary>
        /// Matches only when "&lt;/stream:stream&gt;" begins exactly at StartIndex; any other
        /// position returns false with the outputs unchanged.
        /// </summary>
        public static bool ParseAsStreamClose(string DataString, int StartIndex, ref int EndIndex, ref string XMLPacket)
        {
            int closeIndex = DataString.IndexOf("</stream:stream>", StartIndex);
            if (closeIndex != StartIndex)
            {
                return false;
            }
            XMLPacket = DataString.Substring(StartIndex, "</stream:stream>".Length);
            EndIndex = closeIndex + "</stream:stream>".Length;
            return true;
        }

        /// <summary>
        /// Takes the stream header as everything up to the first '&gt;' after "&lt;stream:stream",
        /// with no matching close tag. The header search covers the whole string, so it succeeds
        /// only when the first occurrence is at StartIndex.
        /// </summary>
        public static bool ParseAsStreamOpen(string DataString, int StartIndex, ref int EndIndex, ref string XMLPacket)
        {
            int openIndex = DataString.IndexOf("<stream:stream");
            if (openIndex != StartIndex)
            {
                return false;
            }
            // IndexOf returns -1 without a '>', making EndIndex 0; the check below then returns
            // false, with EndIndex already overwritten to 0.
            EndIndex = DataString.IndexOf(">", openIndex + "<stream:stream".Length) + 1;
            if (EndIndex < 1)
            {
                return false;
            }
            XMLPacket = DataString.Substring(StartIndex, EndIndex - StartIndex);
            return true;
        }

        /// <summary>
        /// A null or empty JID removes the attribute, so reading it back with GetJIDAttribute
        /// yields JabberID.Empty.
        /// </summary>
        public static void SetAttribute(XmlElement parent, string attribName, JabberID attribValue)
        {
            if ((attribValue != null) && !attribValue.IsEmpty)
            {
                parent.SetAttribute(attribName, attribValue.ToString());
            }
            else if (parent.HasAttribute(attribName))
            {
                parent.RemoveAttribute(attribName);
            }
        }

        /// <summary>
        /// bool.ToString writes "True" or "False", which TryParseBool reads back because
        /// bool.TryParse ignores case.
        /// </summary>
        public static void SetAttribute(XmlElement parent, string attribName, bool attribValue)
        {
            parent.SetAttribute(attribName, attribValue.ToString());
        }

        /// <summary>
        /// int.ToString here formats with the current culture.
        /// </summary>
        public static void SetAttribute(XmlElement parent, string attribName, int attribValue)
        {
            parent.SetAttribute(attribName, attribValue.ToString());
        }

        /// <summary>
        /// Null and empty strings both remove the attribute rather than writing an empty value.
        /// </summary>
        public static void SetAttribute(XmlElement parent, string attribName, string attribValue)
        {
            if (!string.IsNullOrEmpty(attribValue))
            {
                parent.SetAttribute(attribName, attribValue);
            }
            else if (parent.HasAttribute(attribName))
            {
                parent.RemoveAttribute(attribName);
            }
        }

        /// <summary>
        /// attribNoValue is the value meaning absent: with attribNoValue -1, a value of -1 removes
        /// the attribute while 5 writes "5".
        /// </summary>
        public static void SetAttribute(XmlElement parent, string attribName, int attribValue, int attribNoValue)
        {
            if (!attribValue.Equals(attribNoValue))
            {
                parent.SetAttribute(attribName, attribValue.ToString());
            }
            else if (parent.HasAttribute(attribName))
            {
                parent.RemoveAttribute(attribName);
            }
        }

        /// <summary>
        /// Same sentinel rule as the int overload, for long values.
        /// </summary>
        public static void SetAttribute(XmlElement parent, string attribName, long attribValue, long attribNoValue)
        {
            if (!attribValue.Equals(attribNoValue))
            {
                parent.SetAttribute(attribName, attribValue.ToString());
            }
            else if (parent.HasAttribute(attribName))
            {
                parent.RemoveAttribute(attribName);
            }
        }

        /// <summary>
        /// A null element is ignored; a null or empty value removes the element from its parent, so
        /// ParentNode must not be null in that case, and any other value replaces all of its
        /// content.
        /// </summary>
        public static void SetElementText(XmlElement element, string elementValue)
        {
            if (element != null)
            {
                if (elementValue == null)
                {
                    elementValue = string.Empty;
                }
                if (elementValue.Equals(string.Empty))
                {
                    element.ParentNode.RemoveChild(element);
                }
                else
                {
                    element.InnerText = elementValue;
                }
            }
        }

        /// <summary>
        /// The lookup parent[elementName] is by qualified name only, and a newly created element
        /// takes the parent's namespace. An empty value removes the existing child.
        /// </summary>
        public static void SetElementText(XmlElement parent, string elementName, string elementValue)
        {
            XmlElement oldChild = parent[elementName];
            if ((elementValue != null) && !elementValue.Equals(string.Empty))
            {
                if (oldChild == null)
                {
                    oldChild = parent.OwnerDocument.CreateElement(elementName, parent.NamespaceURI);
                    parent.AppendChild(oldChild);
                }
                oldChild.InnerText = elementValue;
            }
            else if (oldChild != null)
            {
                parent.RemoveChild(oldChild);
            }
        }

        /// <summary>
        /// Looks up the child by qualified name alone, without namespaceURI, which is used only
        /// when a new child has to be created; null or empty text removes the found child.
        /// </summary>
        public static void SetElementText(XmlElement parent, string elementName, string elementValue, string namespaceURI)
        {
            XmlElement oldChild = parent[elementName];
            if ((elementValue != null) && !elementValue.Equals(string.Empty))
            {
                if (oldChild == null)
                {
                    oldChild = parent.OwnerDocument.CreateElement(elementName, namespaceURI);
                    parent.AppendChild(oldChild);
                }
                oldChild.InnerText = elementValue;
            }
            else if (oldChild != null)
            {
                parent.RemoveChild(oldChild);
            }
        }

        /// <summary>
        /// Unlike SetElementText, a null or empty value keeps the element and empties it, removing
        /// any child nodes through InnerText.
        /// </summary>
        public static void SetElementTextDontRemove(this XmlElement element, string elementValue)
        {
            if (element != null)
            {
                if (elementValue == null)
                {
                    elementValue = string.Empty;
                }
                element.InnerText = elementValue;
            }
        }

        /// <summary>
        /// Always leaves a child of that name in place: one is created in no namespace when
        /// missing, and text is written only when non-empty, so null or empty keeps any existing
        /// text.
        /// </summary>
        public static void SetElementTextDontRemove(this XmlElement parent, string elementName, string elementValue)
        {
            XmlElement element = parent[elementName];
            if (element == null)
            {
                element = parent.OwnerDocument.CreateElement(elementName);
                parent.AppendChild(element);
            }
            if ((elementValue != null) && (elementValue.Length > 0))
            {
                element.InnerText = elementValue;
            }
        }

        /// <summary>
        /// Same as the overload above except that a created child goes in namespaceURI; the lookup
        /// still ignores the namespace.
        /// </summary>
        public static void SetElementTextDontRemove(this XmlElement parent, string elementName, string elementValue, string namespaceURI)
        {
            XmlElement element = parent[elementName];
            if (element == null)
            {
                element = parent.OwnerDocument.CreateElement(elementName, namespaceURI);
                parent.AppendChild(element);
            }
            if ((elementValue != null) && (elementValue.Length > 0))
            {
                element.InnerText = elementValue;
            }
        }

        /// <summary>
        /// These wrappers use the current culture, except for doubles and floats, which are read
        /// with the invariant culture whatever the machine settings.
        /// </summary>
        public static void GetCreateAndSetElement(this XmlElement parent, string elementName, string namespaceURI, string elementValue)
        {
            SetElementText(parent, elementName, elementValue, namespaceURI);
        }

        /// <summary>
        /// NaN becomes null, which removes the child; other values are written with the invariant
        /// culture, e.g. 2.5 as "2.5" whatever the machine's decimal separator.
        /// </summary>
        public static void GetCreateAndSetElement(this XmlElement parent, string elementName, string namespaceURI, double elementValue)
        {
            SetElementText(parent, elementName, double.IsNaN(elementValue) ? null : elementValue.ToString(System.Globalization.CultureInfo.InvariantCulture), namespaceURI);
        }

        /// <summary>
        /// Integers are written with the invariant culture; every int gives non-empty text, so the
        /// child is always kept or created.
        /// </summary>
        public static void GetCreateAndSetElement(this XmlElement parent, string elementName, string namespaceURI, int elementValue)
        {
            SetElementText(parent, elementName, elementValue.ToString(System.Globalization.CultureInfo.InvariantCulture), namespaceURI);
        }

        /// <summary>
        /// Unlike the SetElementText lookups, this indexer matches both the local name and the
        /// namespace URI.
        /// </summary>
        public static string TryGetElementValueAsString(this XmlElement parent, string elementName, string namespaceURI, string defaultValue)
        {
            XmlElement element = parent[elementName, namespaceURI];
            return element == null ? defaultValue : element.InnerText;
        }

        /// <summary>
        /// A missing element passes null to double.TryParse, which fails, so defaultValue is
        /// returned; without AllowThousands, text such as "1,5" also gives the default.
        /// </summary>
        public static double TryGetElementValueAsDouble(this XmlElement parent, string elementName, string namespaceURI, double defaultValue)
        {
            double value;
            return double.TryParse(TryGetElementValueAsString(parent, elementName, namespaceURI, null), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Parses with the invariant culture, allowing surrounding whitespace and a leading sign; a
        /// missing element or out-of-range text gives defaultValue.
        /// </summary>
        public static int TryGetElementValueAsInt(this XmlElement parent, string elementName, string namespaceURI, int defaultValue)
        {
            int value;
            return int.TryParse(TryGetElementValueAsString(parent, elementName, namespaceURI, null), System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// AdjustToUniversal converts a parsed value that carries an offset or local time into UTC;
        /// a missing or unparseable element gives defaultValue.
        /// </summary>
        public static DateTime TryGetElementValueAsDateTime(this XmlElement parent, string elementName, string namespaceURI, DateTime defaultValue)
        {
            DateTime value;
            return DateTime.TryParse(TryGetElementValueAsString(parent, elementName, namespaceURI, null), System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AdjustToUniversal, out value) ? value : defaultValue;
        }

        public static bool TryParseBool(string stringVal, out bool boolVal)
        {
            return bool.TryParse(stringVal, out boolVal);
        }

        /// <summary>
        /// Accepts exponents, a decimal point and commas as thousands separators in the invariant
        /// culture, so "1,234.5" parses as 1234.5.
        /// </summary>
        public static bool TryParseDouble(string stringVal, out double doubleVal)
        {
            return double.TryParse(stringVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doubleVal);
        }

        public static bool TryParseFloat(string stringVal, out float floatVal)
        {
            return float.TryParse(stringVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatVal);
        }

        /// <summary>
        /// Integers, longs and booleans parse with the current culture, unlike the double and float
        /// helpers.
        /// </summary>
        public static bool TryParseInt(string stringVal, out int intVal)
        {
            return int.TryParse(stringVal, out intVal);
        }

        public static bool TryParseLong(string stringVal, out long longVal)
        {
            return long.TryParse(stringVal, out longVal);
        }
    }
}
