/*
 * Turns BOSHPacket objects into HTTP response bytes and parses HTTP request bodies into BOSHPacket
 * fields. EncodePacket picks one of five body layouts from the packet type and content, adds a
 * Content-Length field to the packet's header, serializes the header with EncodeHTTPHeader and
 * joins header and body bytes. For parsing, TryCreateBOSHPacket runs the inherited HTTP parse and
 * casts the result, and the TryParseBody override reads the attributes of the outer body element,
 * classifies the packet and gathers the inner XML as Content. The UTF-8 forms of the fixed body
 * tags are kept in static fields shared by all instances and filled on first use.
 */
using System;
using System.Text;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.HTTP;
using System.Xml.Schema;

namespace Raldatro.DrareTro.Base.BOSH
{
	public class BOSHProcessor : HTTP.HTTPProcessor
	{
        private const string STREAMS_NS = "http://etherx.jabber.org/streams";
        private const string XMPP_NS = "jabber:client";
        private const string SASL_NS = "urn:ietf:params:xml:ns:xmpp-sasl";
        private const string body_tag = "body";

		/// <summary>
		/// Attribute names are compared after ToLower, so every constant here is lowercase; the
		/// prefixed ones carry their prefix because XmlReader.Name is the qualified name, so
		/// xml:lang or xmpp:restart written with another prefix does not match.
		/// </summary>
		private const string Attribute_ACK = "ack";
		private const string Attribute_CONDITION = "condition";
		private const string Attribute_FROM = "from";
		private const string Attribute_HOLD = "hold";
		private const string Attribute_KEY = "key";
		private const string Attribute_RID = "rid";
		private const string Attribute_ROUTE = "route";
		private const string Attribute_SECURE = "secure";
		private const string Attribute_SID = "sid";
		private const string Attribute_TO = "to";
		private const string Attribute_TYPE = "type";
		private const string Attribute_VER = "ver";
		private const string Attribute_WAIT = "wait";
		private const string Attribute_XmlLang = "xml:lang";
		private const string Attribute_XmppRestart = "xmpp:restart";

		/// <summary>
		/// Whole body for a response without payload; its UTF-8 form is 51 bytes, which becomes the
		/// Content-Length.
		/// </summary>
		private const string body_no_content =
		   "<body xmlns='http://jabber.org/protocol/httpbind'/>";
        /// <summary>
        /// Opening tag put before payload bytes; it is 50 bytes in UTF-8, so with the 7-byte
        /// closing tag a payload of n bytes gives a Content-Length of n + 57.
        /// </summary>
        private const string body_start_content =
		   "<body xmlns='http://jabber.org/protocol/httpbind'>";
		/// <summary>
		/// Each flag records whether its byte array has been filled; the arrays are static, so one
		/// encoding is reused by every processor.
		/// </summary>
		private static bool body_no_content_bytes_cached = false;
		private static byte[] body_no_content_bytes_cache;
		private static bool body_start_content_bytes_cached = false;
		private static byte[] body_start_content_bytes_cache;

		/// <summary>
		/// Left open without the closing '&gt;' so EncodePacket can append the session attributes
		/// and close the tag itself.
		/// </summary>
		private const string body_session_response_content =
		  "<body xmlns='http://jabber.org/protocol/httpbind'";

		private const string body_session_terminate_response_content =
		  "<body type='terminate' xmlns='http://jabber.org/protocol/httpbind'/>";

		private const string body_end_content = "</body>";
		private static bool body_end_content_bytes_cached = false;
		private static byte[] body_end_content_bytes_cache;

		#region Packet Encoding methods

		/// <summary>
		/// p must be a BOSHPacket: the as cast yields null otherwise and the first BoshPacketType
		/// read throws NullReferenceException. Branches are tried in order, so the two response
		/// types win over any content, RawContent wins over the string Content, and the
		/// self-closing body is the fallback.
		/// </summary>
		public override void EncodePacket(HTTP.HTTPPacket p, ref byte[] encodedPacket)
		{
			BOSHPacket bp = p as BOSHPacket;

			#region Session Creation Packet

			// Session creation response: the opening tag with wait, hold, sid, authid and
			// inactivity attributes, a CRLF, the RawContent bytes as given, then the closing tag;
			// RawContent must not be null here.
			if (bp.BoshPacketType == BOSHPacketType.SessionCreationResponse)
			{
				StringBuilder body = new StringBuilder(body_session_response_content);

				body.Append(String.Format(" wait='{0}' hold='{1}' sid='{2}' authid='{3}' inactivity='{4}' xmlns:xmpp='urn:xmpp:xbosh' xmlns:stream='http://etherx.jabber.org/streams'>",
						bp.Wait, bp.Hold, bp.SID, bp.AuthId, bp.Inactivity));
				body.Append("\r\n");
				
				string bodyText = body.ToString();
				byte[] bodyBytes = Encoding.UTF8.GetBytes(bodyText);

				if (!body_end_content_bytes_cached)
				{
					body_end_content_bytes_cache = Encoding.UTF8.GetBytes(body_end_content);
					body_end_content_bytes_cached = true;
				}

				// Content-Length counts body bytes only, not the header: a 180-byte opening tag
				// with CRLF, 40 bytes of RawContent and the 7-byte closing tag give 227.
				int contentLength = bodyBytes.Length + bp.RawContent.Length + body_end_content_bytes_cache.Length;

				p.Header.Fields.Add(new HTTPHeader.Field("Content-Length", contentLength.ToString()));
				string header = EncodeHTTPHeader(p.Header);				

				byte[] headerBytes = Encoding.UTF8.GetBytes(header);

				// Layout is header, opening tag, RawContent, closing tag; each copy's offset is
				// the sum of the lengths written before it.
				encodedPacket = new byte[headerBytes.Length + bodyBytes.Length + bp.RawContent.Length + body_end_content_bytes_cache.Length];
				Buffer.BlockCopy(headerBytes, 0, encodedPacket, 0, headerBytes.Length);
				Buffer.BlockCopy(bodyBytes, 0, encodedPacket, headerBytes.Length, bodyBytes.Length);
				Buffer.BlockCopy(bp.RawContent, 0, encodedPacket, headerBytes.Length + bodyBytes.Length, bp.RawContent.Length);
				Buffer.BlockCopy(body_end_content_bytes_cache, 0, encodedPacket, headerBytes.Length + bodyBytes.Length + bp.RawContent.Length, body_end_content_bytes_cache.Length);
			}
			else if (bp.BoshPacketType == BOSHPacketType.SessionTerminateResponse)
			{
				// The terminate body is plain ASCII, so its character count equals its UTF-8 byte
				// count and can serve as Content-Length.
				p.Header.Fields.Add(new HTTPHeader.Field("Content-Length", body_session_terminate_response_content.Length.ToString()));
				string header = EncodeHTTPHeader(p.Header);				
				encodedPacket = Encoding.UTF8.GetBytes(header + body_session_terminate_response_content);
			}
			
			#endregion
			#region Session Packet

			else if (bp.RawContent != null && bp.RawContent.Length > 0)
			{
				// Payload given as bytes is wrapped in the plain opening and closing tags without
				// being re-encoded.
				if (!body_start_content_bytes_cached)
				{
					body_start_content_bytes_cache = Encoding.UTF8.GetBytes(body_start_content);
					body_start_content_bytes_cached = true;
				}
				if (!body_end_content_bytes_cached)
				{
					body_end_content_bytes_cache = Encoding.UTF8.GetBytes(body_end_content);
					body_end_content_bytes_cached = true;
				}
				
				// For example, 100 bytes of RawContent give 50 + 100 + 7 = 157.
				int contentLength = body_start_content_bytes_cache.Length + bp.RawContent.Length + body_end_content_bytes_cache.Length;

				p.Header.Fields.Add(new HTTPHeader.Field("Content-Length", contentLength.ToString()));
				string header = EncodeHTTPHeader(p.Header);

				byte[] headerBytes = Encoding.UTF8.GetBytes(header);
				encodedPacket = new byte[headerBytes.Length + body_start_content_bytes_cache.Length + bp.RawContent.Length + body_end_content_bytes_cache.Length];
				Buffer.BlockCopy(headerBytes, 0, encodedPacket, 0, headerBytes.Length);
				Buffer.BlockCopy(body_start_content_bytes_cache, 0, encodedPacket, headerBytes.Length, body_start_content_bytes_cache.Length);
				Buffer.BlockCopy(bp.RawContent, 0, encodedPacket, headerBytes.Length + body_start_content_bytes_cache.Length, bp.RawContent.Length);
				Buffer.BlockCopy(body_end_content_bytes_cache, 0, encodedPacket, headerBytes.Length + body_start_content_bytes_cache.Length + bp.RawContent.Length, body_end_content_bytes_cache.Length);
			}
			else if (!String.IsNullOrEmpty(bp.Content) && bp.Content.Length > 1)
			{
				// Reached only when RawContent is null or empty; a Content of a single character
				// fails the Length > 1 test and falls through to the empty body.
				if (!body_start_content_bytes_cached)
				{
					body_start_content_bytes_cache = Encoding.UTF8.GetBytes(body_start_content);
					body_start_content_bytes_cached = true;
				}
				if (!body_end_content_bytes_cached)
				{
					body_end_content_bytes_cache = Encoding.UTF8.GetBytes(body_end_content);
					body_end_content_bytes_cached = true;
				}
				
				// The string is encoded into RawContent, replacing the packet's null or empty byte
				// payload, and from here the layout matches the raw-bytes branch.
				bp.RawContent = Encoding.UTF8.GetBytes(bp.Content);
				
				int contentLength = body_start_content_bytes_cache.Length + bp.RawContent.Length + body_end_content_bytes_cache.Length;

				p.Header.Fields.Add(new HTTPHeader.Field("Content-Length", contentLength.ToString()));
				string header = EncodeHTTPHeader(p.Header);

				byte[] headerBytes = Encoding.UTF8.GetBytes(header);
				encodedPacket = new byte[headerBytes.Length + body_start_content_bytes_cache.Length + bp.RawContent.Length + body_end_content_bytes_cache.Length];
				Buffer.BlockCopy(headerBytes, 0, encodedPacket, 0, headerBytes.Length);
				Buffer.BlockCopy(body_start_content_bytes_cache, 0, encodedPacket, headerBytes.Length, body_start_content_bytes_cache.Length);
				Buffer.BlockCopy(bp.RawContent, 0, encodedPacket, headerBytes.Length + body_start_content_bytes_cache.Length, bp.RawContent.Length);
				Buffer.BlockCopy(body_end_content_bytes_cache, 0, encodedPacket, headerBytes.Length + body_start_content_bytes_cache.Length + bp.RawContent.Length, body_end_content_bytes_cache.Length);
			}
			
			#endregion
			#region Response with no content

			else
			{
				// With neither bytes nor usable string content, the self-closing body is sent with
				// a Content-Length of 51.
				if (!body_no_content_bytes_cached)
				{
					body_no_content_bytes_cache = Encoding.UTF8.GetBytes(body_no_content);
					body_no_content_bytes_cached = true;
				}

				int contentLength = body_no_content_bytes_cache.Length;

				p.Header.Fields.Add(new HTTPHeader.Field("Content-Length", contentLength.ToString()));
				string header = EncodeHTTPHeader(p.Header);
				byte[] headerBytes = Encoding.UTF8.GetBytes(header);
				encodedPacket = new byte[headerBytes.Length + body_no_content_bytes_cache.Length];
				Buffer.BlockCopy(headerBytes, 0, encodedPacket, 0, headerBytes.Length);
				Buffer.BlockCopy(body_no_content_bytes_cache, 0, encodedPacket, headerBytes.Length, body_no_content_bytes_cache.Length);
			}
			
			#endregion
		}

		#endregion

		#region Packet Creation methods

		/// <summary>
		/// Factory override returning BOSHPacket, the type that TryCreateBOSHPacket and
		/// TryParseBody cast to.
		/// </summary>
		protected override HTTP.HTTPPacket NewHTTPPacket()
		{
			return new BOSHPacket();
		}

		/// <summary>
		/// Returns the inherited parse result unchanged; bp is null when the parsed packet is not a
		/// BOSHPacket, so callers need to check it as well as the return value.
		/// </summary>
		public bool TryCreateBOSHPacket(String data, out BOSHPacket bp, out Boolean isPartialPacket)
		{
			HTTP.HTTPPacket httpPacket;
			Boolean result = TryCreateHTTPPacket(data, out httpPacket, out isPartialPacket);
			bp = httpPacket as BOSHPacket;
			return result;
		}

		/// <summary>
		/// Reads the outer body element of one request. Every false return sets isPartialPacket to
		/// whether the request is a POST; the true return sets it only for a packet that got no
		/// type and whose Body is shorter than the tag name.
		/// </summary>
		protected override bool TryParseBody(string body, HTTP.HTTPPacket newHTTPpacket, out bool isPartialPacket)
		{
			var result = base.TryParseBody(body, newHTTPpacket, out isPartialPacket);

			isPartialPacket = !result;

			BOSHPacket boshPacket = newHTTPpacket as BOSHPacket;

			System.IO.TextReader tr = new System.IO.StringReader(body);
			System.Xml.NameTable nt = new System.Xml.NameTable();
			System.Xml.XmlNamespaceManager xnm = new XmlNamespaceManager(nt);
			// The empty prefix maps to the BOSH namespace and xmpp, stream and json are pre-bound,
			// so a fragment that uses these prefixes without declaring them still parses.
			xnm.AddNamespace("", "http://jabber.org/protocol/httpbind");
			xnm.AddNamespace("xmpp", "urn:xmpp:xbosh");
			xnm.AddNamespace("stream", STREAMS_NS);
			xnm.AddNamespace("json", "http://json.org/");
			XmlParserContext context = new XmlParserContext(null, xnm, null, XmlSpace.None);

			System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
			// Fragment conformance accepts input without an XML declaration; a DTD makes the
			// reader throw, which the catches below turn into a false return.
			settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
			settings.IgnoreWhitespace = true;
			settings.IgnoreProcessingInstructions = true;
			settings.IgnoreComments = true;
			settings.ProhibitDtd = true;
			settings.ValidationType = ValidationType.None;
			settings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;

			XmlReader reader = XmlReader.Create(tr, settings, context);
			if (reader.EOF)
			{
				isPartialPacket = boshPacket.Header.HeaderType == HTTPHeaderType.Post;
				return false;
			}
			try
			{
				// Moves to the first node, expected to be the body element; whitespace, comments
				// and processing instructions are skipped by the settings.
				reader.Read();
			}
			catch (XmlException)
			{
				isPartialPacket = boshPacket.Header.HeaderType == HTTPHeaderType.Post;
				return false;
			}

			// With no attributes on the first node this whole block is skipped, leaving
			// BoshPacketType and Content as they were.
			if (reader.AttributeCount > 0)
			{
				while (reader.MoveToNextAttribute())
				{
					// Lowercasing makes names case-insensitive, so RID matches rid; attributes not
					// listed are ignored.
					switch (reader.Name.ToLower())
					{
						case Attribute_TO:
							boshPacket.To = reader.Value;
							break;

						case Attribute_WAIT:
							boshPacket.Wait = reader.Value;
							break;

						case Attribute_RID:
							boshPacket.RID = reader.Value;
							break;

						case Attribute_HOLD:
							boshPacket.Hold = reader.Value;
							break;

						case Attribute_VER:
							boshPacket.Ver = reader.Value;
							break;

						case Attribute_XmlLang:
							boshPacket.XmlLang = reader.Value;
							break;

						case Attribute_ROUTE:
							boshPacket.Route = reader.Value;
							break;

						case Attribute_FROM:
							boshPacket.From = reader.Value;
							break;

						case Attribute_ACK:
							boshPacket.Ack = reader.Value;
							break;

						case Attribute_SECURE:
							boshPacket.Secure = reader.Value;
							break;

						case Attribute_KEY:
							boshPacket.Key = reader.Value;
							break;

						case Attribute_SID:
							boshPacket.SID = reader.Value;
							break;

						case Attribute_CONDITION:
							boshPacket.Condition = reader.Value;
							break;

						case Attribute_TYPE:
							boshPacket.Type = reader.Value;
							break;

						case Attribute_XmppRestart:
							boshPacket.XmppRestart = reader.Value;
							break;
					}
				}

				// A terminate type wins over everything else. Otherwise, the presence of a "to"
				// attribute marks a session-creation request, unless it restarts the stream.
				if (!String.IsNullOrEmpty(boshPacket.Type) && boshPacket.Type.Equals("terminate", StringComparison.OrdinalIgnoreCase))
				{
					boshPacket.BoshPacketType = BOSHPacketType.SessionTerminateRequest;
				}
				else if (String.IsNullOrEmpty(boshPacket.To) || boshPacket.XmppRestart == "true")
				{
					// Example: to='example.com' with xmpp:restart='true' gives SessionPacket;
					// restart is compared exactly, so 'True' or '1' gives SessionCreationRequest.
					boshPacket.BoshPacketType = BOSHPacketType.SessionPacket;
				}
				else
				{
					boshPacket.BoshPacketType = BOSHPacketType.SessionCreationRequest;
				}

				try
				{
					// Advances past the attributes and any run of consecutive nodes named body,
					// leaving the reader on the body's first child or at end of input; for an
					// empty <body ...></body> the end tag is skipped too and the reader reaches
					// EOF with no content.
					do
					{
					} while (reader.Read() && body_tag.Equals(reader.Name.ToLower()));

					StringBuilder content = new StringBuilder();
					// Each ReadOuterXml returns one child with its markup and moves past it, so
					// the children are joined in order until the closing body tag; two stanzas
					// inside one body become one Content string.
					while (!reader.EOF && reader.NodeType != XmlNodeType.EndElement)
					{
						content.Append(reader.ReadOuterXml());
					}
					boshPacket.Content = content.ToString();
				}
				catch (System.Exception)
				{
					isPartialPacket = boshPacket.Header.HeaderType == HTTPHeaderType.Post;
					return false;
				}
			}

			reader.Close();

			// BoshPacketType is still None only when the attribute block did not run, since that
			// block always assigns a type; then a Body shorter than 4 characters, the length of
			// body_tag, such as "<bo", counts as partial.
			isPartialPacket = boshPacket.BoshPacketType == BOSHPacketType.None && boshPacket.Body.Length < body_tag.Length;

			return true;
		}

		#endregion //Packet Creation methods
	}
}
