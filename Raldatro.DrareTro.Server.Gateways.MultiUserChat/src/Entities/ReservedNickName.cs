/*
 * Serializable record of a nickname reserved for an affiliate. It carries contact details, an FAQ
 * entry and allowed/pending flags, and its Save passes the record itself to
 * AffiliateFactory.SaveReservedNickName.
 */
using System;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
	/// <summary>
	/// Represents a nickname registered to an affiliate
	/// </summary>
	[Serializable()]
	[Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Verbose)]
	public class ReservedNickName
	{
		#region Private Data
		/// <summary>
		/// Both IDs start at -1 until they are assigned.
		/// </summary>
		private int _affiliateID=-1;
		private int _reservedNickNameID=-1;
		/// <summary>
		/// Text fields start empty rather than null.
		/// </summary>
		private string _nickName=String.Empty;
		private string _firstName=String.Empty;
		private string _lastName=String.Empty;
		private string _userURL=String.Empty;
		private string _emailAddress=String.Empty;
		private string _faqEntry=String.Empty;
		/// <summary>
		/// Allowed and Pending both default to false.
		/// </summary>
		private bool _allowed;
		private bool _pending;
		#endregion
		#region Public Members
		public int AffiliateID
		{
			get
			{
				return _affiliateID;
			}
			set
			{
				_affiliateID=value;
			}
		}
		public int ReservedNickNameID
		{
			get
			{
				return _reservedNickNameID;
			}
			set
			{
				_reservedNickNameID=value;
			}
		}
		public string NickName
		{
			get
			{
				return _nickName;
			}
			set
			{
				// Only NickName rejects null. The other string setters accept null, so those
				// fields can end up null despite their empty defaults.
				if(value==null)throw new ArgumentNullException("Value");
				_nickName=value;
			}
		}

		public string FirstName
		{
			get
			{
				return _firstName;
			}
			set
			{
				_firstName=value;
			}
		}
		public string LastName
		{
			get
			{
				return _lastName;
			}
			set
			{
				_lastName=value;
			}
		}
		public string UserURL
		{
			get
			{
				return _userURL;
			}
			set
			{
				_userURL=value;
			}
		}
		public string EmailAddress
		{
			get
			{
				return _emailAddress;
			}
			set
			{
				_emailAddress=value;
			}
		}
		public string FAQEntry
		{
			get
			{
				return _faqEntry;
			}
			set
			{
				_faqEntry=value;
			}
		}
		public bool Allowed
		{
			get
			{
				return _allowed;
			}
			set
			{
				_allowed=value;
			}
		}
		public bool Pending
		{
			get
			{
				return _pending;
			}
			set
			{
				_pending=value;
			}
		}
		/// <summary>
		/// Save does no validation of its own; everything about persistence is left to
		/// AffiliateFactory.
		/// </summary>
		public void Save()
		{
			AffiliateFactory.SaveReservedNickName(this);
		}
		#endregion
	}
}
