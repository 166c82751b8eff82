/*
 * Builds and parses an IQ get that proposes a multimedia session. Four flags say whether audio and
 * video are sent or received, and a dictionary maps integer priorities to IP addresses.
 * GetProperties writes each set flag as an empty child of the query and each address as an address
 * element with a priority attribute. SetProperties rebuilds the same state from those children.
 * Every constructor names MultimediaSessionResponse as the expected reply type.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.MultimediaSession {
	//// <summary>
	//// The multimedia session request packet is sent to initiate a multimedia session.
	//// Both parties will send multimedia packets to each other over udp until either one party wishes
	//// to close or the multimedia session or there is a network problem.
	//// </summary>
	public class MultimediaSessionRequest : IQGetPacket {
		/// <summary>
		/// Keyed by priority, so at most one address per priority. Callers can replace it, or set
		/// it to null, through Addresses, and GetProperties accepts a null dictionary.
		/// </summary>
		private Dictionary<int, IPAddress> _addresses;
		private bool _audio;
		private bool _audioReceive;
		private bool _video;
		private bool _videoReceive;

		public MultimediaSessionRequest() :
			base(MultimediaSessionCommon.ProtocolNamespace, typeof(MultimediaSessionResponse)) {
			_addresses = new Dictionary<int, IPAddress>();
		}

		public MultimediaSessionRequest(JabberID to) :
			base(MultimediaSessionCommon.ProtocolNamespace, typeof(MultimediaSessionResponse), to) {
			_addresses = new Dictionary<int, IPAddress>();
		}

		public MultimediaSessionRequest(JabberID to, JabberID from) :
			base(MultimediaSessionCommon.ProtocolNamespace, typeof(MultimediaSessionResponse), to, from) {
			_addresses = new Dictionary<int, IPAddress>();
		}

		public Dictionary<int, IPAddress> Addresses {
			get {
				return _addresses;
			}
			set {
				_addresses = value;
			}
		}

		public bool Audio {
			get {
				return _audio;
			}
			set {
				_audio = value;
			}
		}

		public bool AudioReceive {
			get {
				return _audioReceive;
			}
			set {
				_audioReceive = value;
			}
		}

		public bool Video {
			get {
				return _video;
			}
			set {
				_video = value;
			}
		}

		public bool VideoReceive {
			get {
				return _videoReceive;
			}
			set {
				_videoReceive = value;
			}
		}

		public override void GetProperties(XmlNode properties) {
			base.GetProperties(properties);

			XmlElement curNode;
			XmlElement iq = properties["iq"];
			XmlElement query = XMLNodeUtilities.GetCreateElement(iq, "query", MultimediaSessionCommon.ProtocolNamespace, true, true);

			// Flags are written in a fixed order: video, audio, videoreceive, audioreceive. A
			// false flag produces no element at all, and the reader treats that absence as false.
			if (_video) {
				curNode = query.OwnerDocument.CreateElement("video", MultimediaSessionCommon.ProtocolNamespace);
				query.AppendChild(curNode);
			}
			if (_audio) {
				curNode = query.OwnerDocument.CreateElement("audio", MultimediaSessionCommon.ProtocolNamespace);
				query.AppendChild(curNode);
			}
			if (_videoReceive) {
				curNode = query.OwnerDocument.CreateElement("videoreceive", MultimediaSessionCommon.ProtocolNamespace);
				query.AppendChild(curNode);
			}
			if (_audioReceive) {
				curNode = query.OwnerDocument.CreateElement("audioreceive", MultimediaSessionCommon.ProtocolNamespace);
				query.AppendChild(curNode);
			}
			// Addresses are written in the dictionary's enumeration order, each carrying its key
			// as the priority attribute. Entries whose value is null are skipped rather than
			// written empty.
			if (_addresses != null && _addresses.Count > 0) {
				foreach (int priority in _addresses.Keys) {
					IPAddress address = _addresses[priority];
					if (address != null) {
						curNode = query.OwnerDocument.CreateElement("address", MultimediaSessionCommon.ProtocolNamespace);
						curNode.SetAttribute("priority", priority.ToString());
						curNode.InnerText = address.ToString();
						query.AppendChild(curNode);
					}
				}
			}
		}

		public override void SetProperties(XmlNode properties) {
			base.SetProperties(properties);
			// A fresh dictionary is created so addresses from an earlier parse do not carry over.
			_addresses = new Dictionary<int, IPAddress>();
			_video = false;

			XmlElement query = properties["iq"]["query", MultimediaSessionCommon.ProtocolNamespace];
			XmlElement element;
			foreach (XmlNode node in query.ChildNodes) {
				if (node.NodeType == XmlNodeType.Element) {
					element = node as XmlElement;
					// Children outside the protocol namespace are ignored, and non-element nodes
					// are already filtered out above.
					if (element != null && element.NamespaceURI.Equals(MultimediaSessionCommon.ProtocolNamespace)) {
						if (element.Name.Equals("address")) {
							// An address element without a priority attribute is skipped entirely.
							if (element.HasAttribute("priority")) {
								try {
									// A non-numeric priority or unparseable address text throws
									// FormatException, which is caught below. Only that one
									// address is dropped, and the loop moves on to the next child.
									int priority = int.Parse(element.GetAttribute("priority"));
									IPAddress address = IPAddress.Parse(element.InnerText);
									// On a duplicate priority the first address read is kept. For
									// example, two address elements with priority 2 leave only the
									// earlier one in the dictionary.
									if (!_addresses.ContainsKey(priority)) {
										_addresses[priority] = address;
									}
								} catch (FormatException formatException) {
									if (WTrace.TraceEnabled) {
										WTrace.TraceWarning(typeof(MultimediaSessionRequest), "Invalid {0} address. {1}",
											new object[] { MultimediaSessionCommon.ProtocolNamespace, formatException });
									}
								}
							}
						} else if (element.Name.Equals("video")) {
							_video = true;
						} else if (element.Name.Equals("audio")) {
							_audio = true;
						} else if (element.Name.Equals("audioreceive")) {
							_audioReceive = true;
						} else if (element.Name.Equals("videoreceive")) {
							_videoReceive = true;
						}
					}
				}
			}
		}
	}
}
