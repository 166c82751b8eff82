using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Message
{
	/// <summary>
	/// AddressInfo
	/// 
	/// A JID/Type pair to be used in MessagePacket.CompleteRecipientList and MessagePacket.CompleteSenderList.
	/// </summary>
	public class AddressInfo
	{
		/// <summary>
		/// Both fields start as their defaults until set, so Jid may be null and Type holds the
		/// enum's zero value.
		/// </summary>
		private AddressType	type;
		private JabberID	jid;

		/// <summary>
		///  type - Address type
		/// </summary>
		public AddressType Type 
		{
			get {return type;}
			set {type = value;}
		}
		/// <summary>
		/// jid - Recipient JID
		/// </summary>
		public JabberID Jid 
		{
			get {return jid;}
			set {jid = value;}
		}
	}
}
