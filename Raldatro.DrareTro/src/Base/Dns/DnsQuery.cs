using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Raldatro.DrareTro.Base.Dns
{
	/// <summary>
	/// Sends one DNS question over UDP to a name server and reads the A, NS and SRV records of its response.
	/// </summary>
	public static class DnsQuery
	{
		/// <summary>
		/// Shared by all callers, so Next is called under a lock.
		/// </summary>
		private static readonly Random _ids = new Random();

		/// <summary>
		/// The first IPv4 name server the machine is set up with, or null when it has none.
		/// </summary>
		public static string GetDefaultNS()
		{
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
				foreach (IPAddress address in nic.GetIPProperties().DnsAddresses)
					if (address.AddressFamily == AddressFamily.InterNetwork)
						return address.ToString();
			return null;
		}

		/// <summary>
		/// A response with an error code gives no records; no answer within the timeout throws a SocketException.
		/// </summary>
		public static DnsResponse Lookup(string name, DnsRecordTypeEnum type, IPAddress nameServer, int timeoutMs)
		{
			if (nameServer == null)
				nameServer = IPAddress.Parse(GetDefaultNS());
			int id;
			lock (_ids)
				id = _ids.Next(ushort.MaxValue);
			byte[] query = BuildQuery(id, name, type);
			byte[] message;
			using (UdpClient udp = new UdpClient(nameServer.AddressFamily))
			{
				udp.Client.ReceiveTimeout = timeoutMs;
				IPEndPoint server = new IPEndPoint(nameServer, 53);
				udp.Send(query, query.Length, server);
				// Datagrams shorter than a header or carrying another ID are dropped and the read
				// repeats. Each read waits up to timeoutMs again.
				do
					message = udp.Receive(ref server);
				while (message.Length < 12 || (message[0] << 8 | message[1]) != id);
			}

			DnsResponse response = new DnsResponse();
			// The low four bits of byte 3 are the response code. Any nonzero code returns an empty
			// response.
			if ((message[3] & 0x0F) != 0)
				return response;
			int pos = 12;
			// Question entries are skipped: each is a name followed by a 2-byte type and a 2-byte
			// class.
			for (int i = ReadUInt16(message, 4); i > 0; i--)
			{
				ReadName(message, ref pos);
				pos += 4;
			}
			int answers = ReadUInt16(message, 6), authorities = ReadUInt16(message, 8), additionals = ReadUInt16(message, 10);
			// Every record is parsed to keep pos in step, but authority records are not kept.
			for (int i = 0; i < answers + authorities + additionals; i++)
			{
				IDnsAnswer record = ReadRecord(message, ref pos, name);
				if (i < answers)
					response.Answers.Add(record);
				else if (i >= answers + authorities)
					response.Additionals.Add(record);
			}
			return response;
		}

		private static byte[] BuildQuery(int id, string name, DnsRecordTypeEnum type)
		{
			// 12 header bytes, plus 2 for the first length byte and the zero terminator, plus 4
			// for type and class. "a.bc" gives 18 + 4 = 22 bytes.
			byte[] query = new byte[18 + Encoding.UTF8.GetByteCount(name.TrimEnd('.'))];
			query[0] = (byte)(id >> 8);
			query[1] = (byte)id;
			// Byte 2 = 1 sets recursion desired, and byte 5 = 1 is a question count of one.
			query[2] = 1;
			query[5] = 1;
			int pos = 12;
			foreach (string label in name.TrimEnd('.').Split('.'))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(label);
				query[pos++] = (byte)bytes.Length;
				Buffer.BlockCopy(bytes, 0, query, pos, bytes.Length);
				pos += bytes.Length;
			}
			// The zero terminator at pos is left from the new array. The type goes in the low byte
			// of QTYPE, so only types up to 255 fit, and the class is IN.
			query[pos + 2] = (byte)type;
			query[pos + 4] = 1;
			return query;
		}

		private static IDnsAnswer ReadRecord(byte[] message, ref int pos, string query)
		{
			string name = ReadName(message, ref pos);
			int type = ReadUInt16(message, pos);
			// The TTL is 32 bits, so a value with the top bit set comes out negative.
			int ttl = ReadUInt16(message, pos + 4) << 16 | ReadUInt16(message, pos + 6);
			int length = ReadUInt16(message, pos + 8);
			int data = pos + 10;
			// pos moves past the record data before the switch, so records of unknown type are
			// skipped whole.
			pos = data + length;
			switch ((DnsRecordTypeEnum)type)
			{
				case DnsRecordTypeEnum.A:
					return new HostAnswer(name, message, data);
				case DnsRecordTypeEnum.NS:
					int nsPos = data;
					// NS owner and server names are returned with a leading dot.
					return new NSAnswer("." + name, "." + ReadName(message, ref nsPos));
				case DnsRecordTypeEnum.SRV:
					// SRV data is priority, weight and port, then the target name at offset 6.
					int targetPos = data + 6;
					return new SRVAnswer(ttl, ReadUInt16(message, data), ReadUInt16(message, data + 2), ReadUInt16(message, data + 4),
						ReadName(message, ref targetPos), query);
				default:
					return new UnknownAnswer();
			}
		}

		private static string ReadName(byte[] message, ref int pos)
		{
			StringBuilder name = new StringBuilder();
			int next = -1;
			for (int length; (length = message[pos]) != 0; )
			{
				// With the top two bits set, the label is a compression pointer carrying a 14-bit
				// offset. Reading resumes after the first pointer met.
				if ((length & 0xC0) == 0xC0)
				{
					if (next < 0)
						next = pos + 2;
					pos = (length & 0x3F) << 8 | message[pos + 1];
					continue;
				}
				if (name.Length > 0)
					name.Append('.');
				name.Append(Encoding.UTF8.GetString(message, pos + 1, length));
				pos += length + 1;
			}
			pos = next >= 0 ? next : pos + 1;
			return name.ToString();
		}

		private static int ReadUInt16(byte[] message, int pos)
		{
			return message[pos] << 8 | message[pos + 1];
		}
	}
}
