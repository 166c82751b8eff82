/*
 * Room roles run from 101 to 104. NoValue is zero, so an unset role reads NoValue. Banned aliases
 * none.
 */
namespace Raldatro.DrareTro.Core.MultiUserChat
{
	public enum MUCRoleEnum
	{
		NoValue=0,
		moderator=101,
		participant=102,
		visitor=103,
		none=104,
		Moderator=moderator,
		Participant=participant,
		Visitor=visitor,
		None=none,
		Banned=none,
		Undefined=NoValue,
		Invalid=NoValue,
		NONE=NoValue
	}
}
