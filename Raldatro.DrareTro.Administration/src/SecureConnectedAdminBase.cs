using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.IQ.Disco;


namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Base class for XMPP classes in the administration libraries that haver permissions
	/// </summary>
	public abstract class SecureConnectedAdminBase : ConnectedAdminBase
	{
		#region Constructors

		/// <summary>
		/// The category and type must both match one discovery identity, and the feature must be
		/// advertised, before the account counts as authorized.
		/// </summary>
		protected SecureConnectedAdminBase(Session connection, 
			string discoCategory, 
			string discoType,
			string discoAuthorizedFeature,
			string notAuthorizedDescription
			)
			: base(connection)
		{
			_discoCategory = discoCategory;
			_discoType = discoType;
			_discoAuthorizedFeature = discoAuthorizedFeature;

			_notAuthorizedDescription = notAuthorizedDescription;
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// The category of the discovery request for this component.
		/// </summary>
		public string DiscoCategory
		{
			get
			{
				return _discoCategory;
			}
		}

		/// <summary>
		/// The type of the discovery request for this component.
		/// </summary>
		public string DiscoType
		{
			get
			{
				return _discoType;
			}
		}
		
		/// <summary>
		/// The Full JabberID for this component.
		/// </summary>
		public JabberID FullComponentAddress
		{
			get{return AdminGatewayAddress;}
		}
		
		/// <summary>
		/// Sets the state as not authorized.
		/// </summary>
		protected void SetNotAuthorized()
		{
			_isAuthorized = false;
		}

		/// <summary>
		/// Indicates if the running account is authorized to use the tool.
		/// </summary>
		public bool IsAuthorized
		{
			get
			{
				// The check runs lazily, on first read only. Later reads return the cached result,
				// even if server permissions change.
				if (!_hasCheckedPermissions) CheckPermissions();

				return _isAuthorized;
			}
		}

		/// <summary>
		/// The stored discovery information.
		/// </summary>
		protected DiscoveryInfoResponse ComponentInfo
		{
			get 
			{
				return _componentInfo;
			}
		}

		/// <summary>
		/// Indicates if the security state has been checked. 
		/// </summary>
		protected bool HasCheckedPermissions
		{
			get
			{
				return _hasCheckedPermissions;
			}
		}

		#endregion

		#region Protected/Public Methods

		/// <summary>
		/// Makes a default call to disco#info.
		/// </summary>
		protected virtual DiscoveryInfoResponse ReadComponentInfo()
		{
			return this.XMPPConnection.Send(new DiscoveryInfoRequest(FullComponentAddress)) as DiscoveryInfoResponse;
		}

		protected void SetComponentInfo()
		{
            _componentInfo = ReadComponentInfo();
		}


		public virtual void CheckPermissions()
		{
			// The flag is set before the network call. If discovery fails or throws, later reads
			// do not retry and report not authorized.
			_hasCheckedPermissions = true;

			SetComponentInfo();

            if (_componentInfo == null)
            {
                // A null discovery response throws instead of quietly denying access, so the
                // caller can tell an unreachable component from a refusal.
                throw new NullReferenceException("Unable to read component info for address: " + FullComponentAddress);
            }

			bool authorized = false;

			foreach(DiscoveryInfoIdentity dii in _componentInfo.Identities.Values)
			{
				if(DiscoCategory == dii.Category && DiscoType == dii.Type)
				{
					authorized = true;
				}
			}

			// With no matching identity the feature list is never examined.
			if(!authorized)
			{
				SetNotAuthorized();
				return;
			}

			if(!_componentInfo.Features.Contains(_discoAuthorizedFeature))
			{
				SetNotAuthorized();
				return;
			}

			_isAuthorized = true;
		}

		/// <summary>
		/// Triggers the lazy permission check if needed, then throws NotAuthorizedException when
		/// access is denied.
		/// </summary>
		protected void AssertIsAuthorized()
		{
			if(! this.IsAuthorized) 
				throw new NotAuthorizedException();
		}
		
		#endregion


		#region Private Methods
		#endregion

		#region Private Fields

		private bool _hasCheckedPermissions;
		private bool _isAuthorized;
		private DiscoveryInfoResponse _componentInfo;

		private string _discoCategory;
		private string _discoType;
		private string _discoAuthorizedFeature;
		private string _notAuthorizedDescription;
		#endregion
	}
}
