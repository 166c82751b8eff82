/*
 * Builds an admin set request that gives room members, named by Jabber ID or nickname, a new
 * affiliation with an optional reason. Each constructor except the parameterless one passes its
 * targets to AddItemToChange, which checks each one and appends one admin item to the inherited
 * Items collection.
 */
using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	public class ChangeAffiliationRequest : AdminSetRequest
	{
		public ChangeAffiliationRequest():base()
		{}

		public ChangeAffiliationRequest(JabberID jidToChange, MUCAffiliationEnum newAffiliation, string reason, JabberID toJID) : base(toJID)
		{
			AddItemToChange(jidToChange, newAffiliation, reason);
		}

		public ChangeAffiliationRequest(string[] nicks, MUCAffiliationEnum newAffiliation, string reason, JabberID toJID) : base(toJID) 
		{
			// A null array throws, but an empty array is accepted and leaves Items empty, unlike
			// the collection overload below.
			if(nicks == null)
				throw new System.ArgumentNullException("nicks");
			
			foreach(string nick in nicks)
			{
				AddItemToChange(nick, newAffiliation, reason);
			}
		}

		public ChangeAffiliationRequest(JabberIDCollection jidsToChange, MUCAffiliationEnum newAffiliation, string reason, JabberID toJID) : base(toJID) 
		{
			// Null and empty collections both throw here. For two JIDs, the loop adds two items
			// that share the same affiliation and reason.
			if(jidsToChange == null || jidsToChange.Count==0)
				throw new System.ArgumentException("jidsToChange must contain JabberIDs");
			
			foreach(JabberID jidToChange in jidsToChange)
			{
				AddItemToChange(jidToChange, newAffiliation, reason);
			}
		}

		public ChangeAffiliationRequest(string nick, MUCAffiliationEnum newAffiliation, string reason, JabberID toJID) : base(toJID)
		{
			AddItemToChange(nick, newAffiliation, reason);
		}


		public void AddItemToChange(JabberID jidToChange, MUCAffiliationEnum newAffiliation, string reason) 
		{
			// An empty JID raises the same ArgumentNullException as a null one; reason is never
			// checked and may be null.
			if(jidToChange == null || jidToChange.IsEmpty) 
				throw new System.ArgumentNullException("jidToChange");

			if(newAffiliation == MUCAffiliationEnum.NoValue)
				throw new System.ArgumentException("newAffiliation must have a value other than NoValue");

			
			AdminItem item = new AdminItem(); 

			item.ItemJID = jidToChange;
			item.Affiliation = newAffiliation;
			item.Reason = reason;

			Items.Add(item);
		}		
	
		public void AddItemToChange(string nickToChange, MUCAffiliationEnum newAffiliation, string reason) 
		{
			// An empty nickname counts as missing, so it also raises ArgumentNullException.
			if(nickToChange == null || nickToChange.Equals(string.Empty)) 
				throw new System.ArgumentNullException("nickToChange");

			if(newAffiliation == MUCAffiliationEnum.NoValue)
				throw new System.ArgumentException("newAffiliation must have a value other than NoValue");

			
			AdminItem item = new AdminItem(); 

			item.NickName = nickToChange;
			item.Affiliation = newAffiliation;
			item.Reason = reason;

			Items.Add(item);
		}
	}
}
