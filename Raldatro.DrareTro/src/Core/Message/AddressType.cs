/*
 * Message address types. To and Cc alias TO and CC. BCC has no alias.
 */
namespace Raldatro.DrareTro.Core.Message
{
	public enum AddressType
	{
		TO,
		CC,
		BCC,
		To = TO,
		Cc = CC
	}
}
