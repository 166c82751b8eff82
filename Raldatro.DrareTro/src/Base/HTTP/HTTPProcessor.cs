using System;
using System.Text;

namespace Raldatro.DrareTro.Base.HTTP
{
	/// <summary>
	/// Encodes HTTP packets to bytes and parses received text into HTTP packets.
	/// </summary>
	public class HTTPProcessor
	{
		/// <summary>
		/// The blank line that ends an HTTP header. Until it arrives, nothing after it can be
		/// parsed.
		/// </summary>
		private const string HeaderEnd = "\r\n\r\n";

		/// <summary>
		/// Changes p.Header: every call appends another Content-Length field.
		/// </summary>
		public virtual void EncodePacket(HTTPPacket p, ref byte[] encodedPacket)
		{
			// Content-Length counts UTF-8 bytes, not chars, so "é" adds 2. A null body is sent as
			// empty, with length 0.
			byte[] body = Encoding.UTF8.GetBytes(p.Body ?? String.Empty);
			p.Header.Fields.Add(new HTTPHeader.Field("Content-Length", body.Length.ToString()));
			byte[] header = Encoding.UTF8.GetBytes(EncodeHTTPHeader(p.Header));
			encodedPacket = new byte[header.Length + body.Length];
			Buffer.BlockCopy(header, 0, encodedPacket, 0, header.Length);
			Buffer.BlockCopy(body, 0, encodedPacket, header.Length, body.Length);
		}

		public string EncodeHTTPHeader(HTTPHeader header)
		{
			StringBuilder sb = new StringBuilder();
			// A response starts with "version code text", using "OK" when StatusString is null.
			// Any request type other than Post is written as GET.
			if (header.HeaderType == HTTPHeaderType.Response)
				sb.AppendFormat("{0} {1} {2}\r\n", header.HTTPVersion, header.StatusCode, header.StatusString ?? "OK");
			else
				sb.AppendFormat("{0} {1} {2}\r\n", header.HeaderType == HTTPHeaderType.Post ? "POST" : "GET", header.RequestUri, header.HTTPVersion);
			foreach (HTTPHeader.Field field in header.Fields)
				sb.AppendFormat("{0}: {1}\r\n", field.Name, field.Value);
			sb.Append("\r\n");
			return sb.ToString();
		}

		protected virtual HTTPPacket NewHTTPPacket()
		{
			return new HTTPPacket();
		}

		/// <summary>
		/// Reads one HTTP message from the data. A message whose header or body has not fully arrived is partial.
		/// </summary>
		public bool TryCreateHTTPPacket(string data, out HTTPPacket packet, out bool isPartialPacket)
		{
			packet = null;
			// Without the blank line the header is incomplete. The result is partial and packet
			// stays null.
			int headerEnd = data.IndexOf(HeaderEnd, StringComparison.Ordinal);
			if (headerEnd < 0)
			{
				isPartialPacket = true;
				return false;
			}
			packet = NewHTTPPacket();
			string[] lines = data.Substring(0, headerEnd).Split(new string[] { "\r\n" }, StringSplitOptions.None);
			// The split stops at 3 parts so a reason phrase keeps its spaces: "HTTP/1.1 404 Not
			// Found" gives "HTTP/1.1", "404", "Not Found".
			string[] first = lines[0].Split(new char[] { ' ' }, 3);
			HTTPHeader header = packet.Header;
			if (first[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase))
			{
				header.HeaderType = HTTPHeaderType.Response;
				header.HTTPVersion = first[0];
				header.StatusCode = first.Length > 1 ? first[1] : String.Empty;
				header.StatusString = first.Length > 2 ? first[2] : String.Empty;
			}
			else
			{
				header.HeaderType = first[0].Equals("POST", StringComparison.OrdinalIgnoreCase) ? HTTPHeaderType.Post : HTTPHeaderType.Get;
				header.RequestUri = first.Length > 1 ? first[1] : String.Empty;
				header.HTTPVersion = first.Length > 2 ? first[2] : String.Empty;
			}
			int contentLength = 0;
			for (int i = 1; i < lines.Length; i++)
			{
				int colon = lines[i].IndexOf(':');
				// Lines with no colon, or with a colon first, are skipped.
				if (colon <= 0)
					continue;
				HTTPHeader.Field field = header.AddField(lines[i].Substring(0, colon).Trim(), lines[i].Substring(colon + 1).Trim());
				// A value that fails to parse sets contentLength to 0. With repeated fields, the
				// last one wins.
				if (field.Name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
					int.TryParse(field.Value, out contentLength);
			}
			string body = data.Substring(headerEnd + HeaderEnd.Length);
			// The body counts as complete once its UTF-8 byte count reaches Content-Length. Text
			// beyond that is not split off and stays in the body.
			if (Encoding.UTF8.GetByteCount(body) < contentLength)
			{
				isPartialPacket = true;
				return false;
			}
			return TryParseBody(body, packet, out isPartialPacket);
		}

		/// <summary>
		/// Override point. The base takes the whole remainder as the body and never reports a
		/// partial packet.
		/// </summary>
		protected virtual bool TryParseBody(string body, HTTPPacket newHTTPpacket, out bool isPartialPacket)
		{
			newHTTPpacket.Body = body;
			isPartialPacket = false;
			return true;
		}
	}
}
