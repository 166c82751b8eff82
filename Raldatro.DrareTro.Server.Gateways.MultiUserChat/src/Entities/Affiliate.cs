/*
 * Represents a room affiliate whose reserved nickname is tracked in two ways: an ID and nick
 * string held directly, and a ReservedNickName object loaded lazily through AffiliateFactory. The
 * value -1 in the ID means no reservation, and both the has-nickname checks and the lazy load
 * depend on it. Setting ReservedNickInfo copies the ID and nick from the object. RemoveNickName
 * resets them, saves the affiliate, and then hands the earlier object to the factory for removal.
 */
#region Using Directives
using System;

using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
	[Traceable(TraceLevel.Verbose)]
	[Serializable()]
	public class Affiliate
	{
		#region Constructors

		/// <summary>
        /// Initializes a new instance of the <see cref="Affiliate"/> class.
		/// </summary>
		public Affiliate()
		{
			_bareJID = new JabberID();
			// -1 marks no reserved nickname, and HasReservedNickName and the lazy load in
			// ReservedNickInfo test for exactly this value.
			_reservedNickNameID = -1;
			_reservedNick = string.Empty;
		}
		#endregion

		#region Readonly Properties

		public bool HasAllowedReservedNickName
		{
			get
			{
				// The short-circuit keeps ReservedNickInfo, which may call the factory, from being
				// read when there is no reservation; otherwise the loaded record's Allowed flag
				// decides.
				return _reservedNickNameID != -1 && ReservedNickInfo.Allowed;
			}
		}

		public bool HasReservedNickName
		{
			get
			{
				return _reservedNickNameID != -1;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// The ID is cleared and the affiliate saved before the nickname record is removed; the
		/// ReservedNickName object is loaded before the ID is cleared and then passed to the factory.
		/// </summary>
		public void RemoveNickName()
		{
			// Read before the reset because the getter only loads while the ID differs from -1;
			// after the reset it could no longer fetch the record.
			ReservedNickName reservedNickInfo = ReservedNickInfo;
			_reservedNickNameID = -1;
			_reservedNick = string.Empty;

			Save();

			AffiliateFactory.RemoveReservedNickName(reservedNickInfo);
		}

		#endregion

		#region Variables

		private int _affiliateID;
		private int _roomID;
		private bool _isOnline;
		private MUCAffiliationEnum _affiliation;
		private JabberID _bareJID;
		private string _reasonForAffiliation;

		private ReservedNickName _reservedNickName;
		private int _reservedNickNameID;
		private string _reservedNick;

		#endregion

		#region Properties
		
		public string ReservedNickName
		{
			get
			{
				return _reservedNick;
			}
			set
			{
				_reservedNick = value;
			}
		}

		public int ReservedNickNameID
		{
			get
			{
				return  _reservedNickNameID;
			}
			set
			{
				_reservedNickNameID = value;
			}
		}
		public int AffiliateID
		{
			get
			{
				return _affiliateID;
			}
			set
			{
				_affiliateID = value;
			}
		}
		public int RoomID
		{
			get
			{
				return _roomID;
			}
			set
			{
				_roomID = value;
			}
		}
		public bool IsOnline
		{
			get
			{
				return _isOnline;
			}
			set
			{
				_isOnline = value;
			}
		}
		public MUCAffiliationEnum Affiliation
		{
			get
			{
				return _affiliation;
			}
			set
			{
				_affiliation = value;
			}
		}
		public JabberID BareJID
		{
			get
			{
				return _bareJID;
			}
			set
			{
				// Only a bare JID with both a node and a server is accepted: node@server passes,
				// while node@server/res or a server alone throws.
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}
				if (value.HasResource)
				{
					throw new ArgumentException("Value must not have a resource");
				}
				if (value.IsEmpty)
				{
					throw new ArgumentException("Value must have a server");
				}
				if (!value.HasNode)
				{
					throw new ArgumentException("Value must have a node");
				}
				_bareJID = value;
			}
		}

		#region Documentation
		/// <summary>
		/// Gets or sets the reason code that cause this <see cref="Affiliate"/> to exist.
		/// </summary>
		#endregion
		public string ReasonForAffiliation
		{
			get
			{
				return _reasonForAffiliation;
			}
			set
			{
				_reasonForAffiliation = value;
			}
		}

		#region Documentation
		/// <summary>
		/// Gets or sets the reserved nickname information of this <see cref="Affiliate"/>.
		/// </summary>
		#endregion
		public ReservedNickName ReservedNickInfo
		{
			get
			{
				if (_reservedNickName == null && _reservedNickNameID != -1)
				{
					_reservedNickName = AffiliateFactory.GetReservedNickName(this);
				}

				return _reservedNickName;
			}
			set
			{
				_reservedNickName = value;
				// A null value clears only the cached object while the ID and nick keep their
				// values, so a later get may load the record again.
				if (value != null)
				{
					this._reservedNickNameID = value.ReservedNickNameID;
					this._reservedNick = value.NickName;
				}
			}
		}

		#endregion

		public void Save()
		{
			AffiliateFactory.SaveAffiliate(this);
		}
	}

}
