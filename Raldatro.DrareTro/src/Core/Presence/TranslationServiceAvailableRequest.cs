/*
 * A presence available packet that also marks itself as offering a translation service by carrying
 * an x element in the langtrans namespace. It recognises incoming XML by that element alone.
 */
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Presence {
	public class TranslationServiceAvailableRequest : AvailableRequest {
		public TranslationServiceAvailableRequest() {
		}

		public TranslationServiceAvailableRequest(ShowValuesEnum ShowStatus, string LongStatus) :
			base(ShowStatus, LongStatus) {
		}

		public TranslationServiceAvailableRequest(ShowValuesEnum ShowStatus, string LongStatus, int ActivePriority) :
			base(ShowStatus, LongStatus, ActivePriority) {
		}


		public override Packet CreateInstance() {
			return new TranslationServiceAvailableRequest();
		}

		public override void GetProperties(XmlNode properties) {
			base.GetProperties(properties);

			// Add the translation service element
			XmlElement pPresence = properties["presence"];
			XMLNodeUtilities.GetCreateElement(pPresence, "x", "http://jabber.org/protocol/langtrans", true);
		}

		public override bool MatchesXML(XmlDocument XML) {
			// Only direct children of the root element are searched. The base MatchesXML is not
			// consulted, so any root carrying this child matches.
			if (XML.DocumentElement["x", "http://jabber.org/protocol/langtrans"] == null) {
				return false;
			}
			return true;
		}

		public override void SetProperties(XmlNode properties) {
			base.SetProperties(properties);
			XmlElement x = properties["presence"]["x", "http://jabber.org/protocol/langtrans"];
		}
	}
}
