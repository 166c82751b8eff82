/*
 * Address kinds. To, Cc and BccAddress alias to, cc and bcc.
 */
namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	public enum AddressTypeEnum
	{
		to=1,
		cc=2,
		bcc=4,
		replyto=8,
		replyroom=50,
		noreply=22,
		none=0,
		To=to,
		Cc=cc,
		BccAddress=bcc
	}
}
