using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.IQ.FileTransfer {
	//// <summary>
	//// This IQ response packet replies to a file transfer request, carrying the session,
	//// the byte range and the address to connect to for the transfer.
	//// </summary>
	public class FileTransferResponse : StreamInitiationResponse {

		private string _ipaddress;
		private long _length;
		private long _offset;
		private int _portNumber;
		private Guid _sessionId;
		private En_Message_Type messageType;

		/// <summary>
		/// Every constructor starts from the same unset state: -1 for offset, length and port, an
		/// empty address, an empty session GUID and ACKNOWLEDGE_TRANSFER. Each overload then
		/// overwrites only the fields it takes.
		/// </summary>
		public FileTransferResponse() :
			base(FileTransferCommon.ProtocolNamespace, FileTransferCommon.IQNode) {
			_offset = -1;
			_length = -1;
			_ipaddress = string.Empty;
			_portNumber = -1;
			_sessionId = Guid.Empty;
			messageType = En_Message_Type.ACKNOWLEDGE_TRANSFER;
		}

		public FileTransferResponse(JabberID to) :
			base(FileTransferCommon.ProtocolNamespace, FileTransferCommon.IQNode) {
			_offset = -1;
			_length = -1;
			_ipaddress = string.Empty;
			_portNumber = -1;
			_sessionId = Guid.Empty;
			messageType = En_Message_Type.ACKNOWLEDGE_TRANSFER;
			this.To = to;
		}

		public FileTransferResponse(string to) :
			base(FileTransferCommon.ProtocolNamespace, FileTransferCommon.IQNode) {
			_offset = -1;
			_length = -1;
			_ipaddress = string.Empty;
			_portNumber = -1;
			_sessionId = Guid.Empty;
			messageType = En_Message_Type.ACKNOWLEDGE_TRANSFER;
			this.To = new JabberID(to);
		}

		public FileTransferResponse(JabberID to, JabberID from) :
			base(FileTransferCommon.ProtocolNamespace, FileTransferCommon.IQNode) {
			_offset = -1;
			_length = -1;
			_ipaddress = string.Empty;
			_portNumber = -1;
			_sessionId = Guid.Empty;
			messageType = En_Message_Type.ACKNOWLEDGE_TRANSFER;
			this.To = to;
			this.From = from;
		}

		public FileTransferResponse(JabberID to, long fileOffset) :
			base(FileTransferCommon.ProtocolNamespace, FileTransferCommon.IQNode) {
			_offset = -1;
			_length = -1;
			_ipaddress = string.Empty;
			_portNumber = -1;
			_sessionId = Guid.Empty;
			messageType = En_Message_Type.ACKNOWLEDGE_TRANSFER;
			this.To = to;
			_offset = fileOffset;
		}

		public FileTransferResponse(string to, string from) :
			base(FileTransferCommon.ProtocolNamespace, FileTransferCommon.IQNode) {
			_offset = -1;
			_length = -1;
			_ipaddress = string.Empty;
			_portNumber = -1;
			_sessionId = Guid.Empty;
			messageType = En_Message_Type.ACKNOWLEDGE_TRANSFER;
			this.To = new JabberID(to);
			this.From = new JabberID(from);
		}

		public FileTransferResponse(JabberID to, long fileOffset, long fileLength)
			: base(FileTransferCommon.ProtocolNamespace, FileTransferCommon.IQNode) {
			_offset = -1;
			_length = -1;
			_ipaddress = string.Empty;
			_portNumber = -1;
			_sessionId = Guid.Empty;
			messageType = En_Message_Type.ACKNOWLEDGE_TRANSFER;
			this.To = to;
			// Both fields were reset to -1 above and are now replaced by the caller's values, so
			// passing -1 leaves a bound unset.
			_length = fileLength;
			_offset = fileOffset;
		}

		//// <summary>
		//// Retrieves the address we need to connect to via a TCP connection
		//// in order to be able to download the file specified here.
		//// </summary>
		public FileTransferResponse(StreamInitiationRequest request, string chosenMethod) :
			base(request, chosenMethod) {
			_offset = -1;
			_length = -1;
			_ipaddress = string.Empty;
			_portNumber = -1;
			_sessionId = Guid.Empty;
			messageType = En_Message_Type.ACKNOWLEDGE_TRANSFER;
		}

		public string IPAddress {
			get {
				return _ipaddress;
			}
			set {
				_ipaddress = value;
			}
		}

		//// <summary>
		//// Retrieves the port number we need to connect to via a TCP connection
		//// in order to be able to download the file specified here.
		//// </summary>
		public int IPPort {
			get {
				return _portNumber;
			}
			set {
				_portNumber = value;
			}
		}

		//// <summary>
		//// Retrieves the length of the file transfer (i.e. the number of bytes transferred to the IPAddress:Port),
		//// returns IQ/si/file/range@length
		//// </summary>
		public long Length {
			get {
				return _length;
			}
			set {
				_length = value;
			}
		}

		public En_Message_Type MessageType {
			get {
				return messageType;
			}
			set {
				messageType = value;
			}
		}

		//// <summary>
		//// Retrieves the offset into the file requested (IQ/si/file/range@offset), this specifies if
		//// this is a partial download and from where, value of -1 implies entire file and no offset
		//// </summary>
		public long Offset {
			get {
				return _offset;
			}
			set {
				_offset = value;
			}
		}

		public Guid SessionId {
			get {
				return _sessionId;
			}
			set {
				_sessionId = value;
			}
		}

		// StreamInitiationResponse makes instances of itself; a parsed answer must stay a FileTransferResponse.
		public override Packet CreateInstance() {
			return new FileTransferResponse();
		}

		public override void GetProperties(XmlNode properties) {
			base.GetProperties(properties);

			XmlElement si = properties["iq"]["si"];
			XmlElement file = XMLNodeUtilities.GetCreateElement(si, "file", FileTransferCommon.IQFileProfileNamespace, false);
			XMLNodeUtilities.SetAttribute(file, "sessionId", _sessionId.ToString());
			// The message type goes out as its integer value, so SetProperties has to cast a
			// number back to the enum rather than parse a name.
			XMLNodeUtilities.SetAttribute(file, "messageType", Convert.ToInt32(this.messageType).ToString());

			XmlElement range;
			if (_offset >= 0 || _length >= 0) { // Don't add a range element if there's no range info
				// The range element is written when either bound is set. The other bound is still
				// passed to SetAttribute with -1 as its default.
				range = XMLNodeUtilities.GetCreateElement(file, "range", FileTransferCommon.IQFileProfileNamespace, false);
				XMLNodeUtilities.SetAttribute(range, "offset", _offset, -1);
				XMLNodeUtilities.SetAttribute(range, "length", _length, -1);
			}

			// The address element is always written, even with an empty IP and port -1, in which
			// case port reads "-1".
			XmlElement addr = XMLNodeUtilities.GetCreateElement(file, "address", FileTransferCommon.IQFileProfileNamespace, false);
			XMLNodeUtilities.SetAttribute(addr, "ip", _ipaddress.ToString());
			XMLNodeUtilities.SetAttribute(addr, "port", _portNumber.ToString());
		}

		public override void SetProperties(XmlNode properties) {
			base.SetProperties(properties);

			// The iq and si elements must exist, or the indexer chain throws
			// NullReferenceException. A missing file element leaves every field as it was.
			XmlElement file = properties["iq"]["si"]["file"];
			if (file != null) {
				if (!string.IsNullOrEmpty(file.GetAttribute("sessionId")))
					_sessionId = new Guid(file.GetAttribute("sessionId"));
				// A missing messageType attribute comes back as an empty string, which
				// Convert.ToInt32 rejects with FormatException.
				messageType = (En_Message_Type)Convert.ToInt32(file.GetAttribute("messageType"));

				XmlElement range;
				// GetElementsByTagName finds range at any depth under file, in any namespace, and
				// the last one found wins. An empty offset reads as 0; an empty length reads as the
				// -1 used for unset.
				foreach (XmlNode node in file.GetElementsByTagName("range")) {
					range = (XmlElement)node;
					if (range.GetAttribute("offset").Equals(string.Empty))
						_offset = 0;
					else
						_offset = Convert.ToInt64(range.GetAttribute("offset"));

					if (range.GetAttribute("length").Equals(string.Empty))
						_length = -1;
					else
						_length = Convert.ToInt64(range.GetAttribute("length"));
				}

				XmlElement addr;
				// The same last-one-wins rule applies to address. An empty or non-numeric port
				// throws FormatException.
				foreach (XmlNode node in file.GetElementsByTagName("address")) {
					addr = (XmlElement)node;
					_ipaddress = addr.GetAttribute("ip");
					_portNumber = Convert.ToInt32(addr.GetAttribute("port"));
				}
			}
		}
	}
}
