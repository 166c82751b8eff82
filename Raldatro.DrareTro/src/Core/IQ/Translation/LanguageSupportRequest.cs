using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.IQ.Translation {
	//// <summary>
	//// This IQ Request packet is sent to request what translation types are supported by a server.
	//// </summary>
	public sealed class LanguageSupportRequest : IQGetPacket {

		public LanguageSupportRequest() :
			base(TranslationCommon.ItemsNamespace, typeof(LanguageSupportResponse)) {
		}

		/// <summary>
		/// typeof(LanguageSupportResponse) is handed to the base as the packet type expected in
		/// reply.
		/// </summary>
		public LanguageSupportRequest(JabberID to) :
			base(TranslationCommon.ItemsNamespace, typeof(LanguageSupportResponse), to) {
		}

		//// <summary>
		//// Creates a new LanguageSupportRequest.
		//// </summary>
		public override Packet CreateInstance() {
			return new LanguageSupportRequest();
		}
	}
}
