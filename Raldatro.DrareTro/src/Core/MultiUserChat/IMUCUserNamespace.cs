/*
 * Item data for a multi-user chat user: actor and item JIDs, nickname, reason, affiliation, role
 * and status code.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
	public interface IMUCUserNamespace
	{
		JabberID ActorJID { get; set;}
		MUCAffiliationEnum Affiliation { get;set; }
		JabberID ItemJID { get;set; }
		string NickName { get;set; }
		string Reason { get;set; }
		MUCRoleEnum Role{ get;set; }
		MUCStatusEnum StatusCode{ get;set; }
	}
}
