using System;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.IQ.Search {
	//// <summary>
	//// Search Information query response packet, which is returned by the jabber server in response
	//// to a request to find out what infomration you're allowed to search on in the server, or in a
	//// specific transport.
	//// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class SearchInfoResponse : IQResultPacket {

		private string _instructions;

		public SearchInfoResponse()
			: base(IQSearchCommon.ProtocolNamespace) {
			_instructions = string.Empty;
		}

		public SearchInfoResponse(SearchInfoRequest request)
			: base(IQSearchCommon.ProtocolNamespace, request) {
			_instructions = string.Empty;
		}

		public SearchInfoResponse(JabberID to, JabberID from) :
			base(IQSearchCommon.ProtocolNamespace, to, from) {
			_instructions = string.Empty;
		}

		public SearchInfoResponse(JabberID from, string instructions) :
			base(IQSearchCommon.ProtocolNamespace) {
			_instructions = string.Empty;
			this.From = from;
			this.Instructions = instructions;
		}

		//// <summary>
		//// Instructions describing what can be searched on
		//// </summary>
		public string Instructions {
			[System.Diagnostics.DebuggerStepThrough()]
			get { return _instructions; }
			[System.Diagnostics.DebuggerStepThrough()]
			set { _instructions = value; }
		}

		/// <summary>
		/// The query element must already exist under iq. The instructions element is written into
		/// it in the search namespace.
		/// </summary>
		public override void GetProperties(XmlNode properties) {
			base.GetProperties(properties);

			XmlElement iq = properties["iq"];
			XmlElement query = iq["query"];

			XMLNodeUtilities.SetElementTextDontRemove(query, "instructions", _instructions, IQSearchCommon.ProtocolNamespace);
		}

		//// <summary>
		//// Determines whether the XML is a search result holding an instructions
		//// XML node.
		//// </summary>
		public override bool MatchesXML(XmlDocument XML) {
			// Matches only a result iq that has a search-namespace query holding an instructions
			// element, whatever that element's text.
			XmlElement documentElement = XML.DocumentElement;

			if (documentElement.Name.Equals("iq") && documentElement.GetAttribute("type").Equals("result")) {
				XmlElement query = XMLNodeUtilities.GetElement(documentElement, "query", IQSearchCommon.ProtocolNamespace);

				if (query != null) {
					if (XMLNodeUtilities.GetElement(query, "instructions", IQSearchCommon.ProtocolNamespace) != null) {
						return true;
					}
				}
			}

			return false;
		}

		//// <summary>
		//// Retrieving the instructions from a PacketNode.
		//// </summary>
		public override void SetProperties(XmlNode properties) {
			base.SetProperties(properties);

			// These lookups go by qualified name, not namespace. A missing query throws
			// NullReferenceException before GetNodeText runs.
			_instructions = XMLNodeUtilities.GetNodeText(properties["iq"]["query"]["instructions"]);
		}
	}
}
