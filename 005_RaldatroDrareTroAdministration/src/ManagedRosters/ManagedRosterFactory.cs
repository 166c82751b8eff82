using System;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IO;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Info;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

using Raldatro.DrareTro.Core.IQ.Disco;



namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public partial class ManagedRosterFactory : SecureConnectedAdminBase
	{
		#region Constructors

		/// <summary>
		/// Nulls are passed for the discovery criteria, so the base identity match compares against
		/// null category and type.
		/// </summary>
		public ManagedRosterFactory(Session connection) : 
			base(connection, null, null, null, null)
		{
		}

		#endregion
		
		#region Public Properties
		
		public bool CanEnumerateManagedRosters
		{
			get
			{
				// Inside this class, the call resolves to the private CheckPermissions below,
				// which also runs the base check.
				if(! HasCheckedPermissions)
					CheckPermissions();
				return _canEnumerateManagedRosters;
			}
		}

		public bool CanModifyManagedRosterOwners
		{
			get
			{
				if(! HasCheckedPermissions)
					CheckPermissions();
				return _canModifyManagedRosterOwners;
			}
		}

		public bool CanModifyManagedRosters
		{
			get
			{
				if(! HasCheckedPermissions)
					CheckPermissions();
				return _canModifyManagedRosters;
			}
		}

		public bool CanCreateManagedRosters
		{
			get
			{
				if(! HasCheckedPermissions)
					CheckPermissions();
				return _canCreateManagedRosters;
			}
		}
		
		public bool CanDeleteManagedRosters
		{
			get
			{
				if(! HasCheckedPermissions)
					CheckPermissions();
				return _canDeleteManagedRosters;
			}
		}
		
		public bool CanModifyManagedRosterItems
		{
			get
			{
				if(! HasCheckedPermissions)
					CheckPermissions();
				return _canModifyManagedRosterItems;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Runs the base check, then asks the host's managed-rosters node which admin features it
		/// advertises. Each flag here is only ever set to true; a missing feature leaves its flag
		/// false.
		/// </summary>
		private void CheckPermissions()
		{
			base.CheckPermissions();

			// The address is built from the session host on every check; it is not cached.
			DiscoveryInfo discoInfo = new DiscoveryInfo(new JabberID("administration.managedrosters",XMPPConnection.AddressHost));

			DiscoveryInfoResponse dicoResponse = discoInfo.Get(this.XMPPConnection);

			// A feature is present when IndexOf finds it, meaning the index is not -1.
			if (dicoResponse.Features.IndexOf(NamespaceTypes.ManagedRostersForAdmin) != -1)
			{
				_canEnumerateManagedRosters = true;
			}
			
			if (dicoResponse.Features.IndexOf(NamespaceTypes.ManagedRosterOwnershipForAdmin) != -1)
			{
				_canModifyManagedRosterOwners = true;
			}

			if (dicoResponse.Features.IndexOf(NamespaceTypes.ManagedRosterItemsForAdmin) != -1)
			{
				_canModifyManagedRosterItems = true;
			}
			

		}

		#endregion
		
		#region Private Fields
		
		private ManagedRosters _managedRosters;
		private bool _cacheValid;
		private bool _canEnumerateManagedRosters;
		private bool _canModifyManagedRosters;
		private bool _canCreateManagedRosters;
		private bool _canDeleteManagedRosters;
		private bool _canModifyManagedRosterItems;
		private bool _canModifyManagedRosterOwners;
		private bool _hasCheckedPermissions;
		private bool _templateCacheValid;
		
		#endregion

		#region Public Methods
		#region ADMLDataform Methods anre Fields
		
		private void PopulateTemplateCache()
		{
		}
		
		public const string UserTemplateTitle = "UserTemplate";
		public const string RoleTemplateTitle = "RoleTemplate";
		
		/// <summary>
		/// Only marks the cache stale; the next template read decides whether to refetch.
		/// </summary>
		public void ClearTemplateCache()
		{
			_templateCacheValid = false;
		}

		/// <summary>
		/// Command node names sent to the server. They must match the server's names exactly.
		/// </summary>
		public const string Command_EnumerateAllRosterGroups = "administration.managedrostergroups.enumerateall";

		public const string Command_EnumerateSingleRosterGroup = "administration.managedrostergroups.enumeratesinglegroup";

		public const string Command_CreateRosterGroup = "administration.managedrostergroups.create";

		public const string Command_DeleteRosterGroup = "administration.managedrostergroups.delete";

		public const string Command_GetNewRoleTemplate = "administration.managedrostergroups.getroletemplate";

		public const string Command_GetNewUserTemplate = "administration.managedrostergroups.getusertemplate";
		
		public const string Command_ModifyManagedGroup = "administration.managedrostergroups.modify";
		

		public const string Command_CreateRosterGroupItemMember="administration.managedrostergroups.creategroupitemmember";
		public const string Command_DeleteRosterGroupItemMember="administration.managedrostergroups.deletegroupitemmember";

		public const string Command_CreateRosterGroupOwner="administration.managedrostergroups.creategroupowner";
		public const string Command_DeleteRosterGroupOwner="administration.managedrostergroups.deletegroupowner";
		
		public const string Command_GetGlobalSettingsInfo ="administration.managedrostergroups.getglobalsettingsinfo";
		
		public const string Command_SetGlobalSettings ="administration.managedrostergroups.setglobalsettings";
		

		/// <summary>
		/// Fixed - state of it It will be used to create the GlobalSettingsControlBase GlobalSettingsControl custom user control
		/// which will do the actual work of creating, retrieving and storing Managed Roster 
		/// Global Config settings.
		/// </summary>
		public ManagedRosterGlobalSettingsControlBase GlobalSettingsControl
		{
			get{return _globalSettingsControl;}
		}
		#endregion

		#region private iq set node and addresses
		
		internal JabberID FullManagedRostersNodeAddress
		{
			get{return null;}
		}
		#endregion
		
		public void SetGloablSettings(DataForm frm)
		{
		}





		/// <summary>
		/// Validates first, so an invalid roster throws before any create work runs.
		/// </summary>
		public ManagedRoster Save(ManagedRoster mr)
		{
			ValidateRoster(mr);
			
			return CreateManagedRoster(mr);
		}
		
		/// <summary>
		/// Fills a user template from the roster. Any visible field other than creationtime means
		/// the form holds user-only data, and it is rejected with InvalidOperationException.
		/// </summary>
		private void ValidateRoster(ManagedRoster mr)
		{
			#region isNewDataForm check
			//check for properties not common to both.
			DataForm userDataForm = this.NewUserTemplate;
			userDataForm.FillWithValuesFrom(mr);
			
			foreach (DataFormField dfb in userDataForm.VisibleProperties)
			{
				if(dfb.NameAttribute == "creationtime")
					continue;
				
				throw new InvalidOperationException(String.Format("Datafrom generated by UserTemplate cannot be processed as a ManagedRoster group because the datafrom has a non casted member [" + dfb.NameAttribute + "]"));
			}
			#endregion
		}
		
		/// <summary>
		/// Repeats the validation from ValidateRoster, so calling this directly is checked as well.
		/// </summary>
		public ManagedRoster CreateManagedRoster(ManagedRoster mr)
		{
			//check for properties not common to both.
			DataForm userDataForm = this.NewUserTemplate;
			userDataForm.FillWithValuesFrom(mr);
			
			foreach (DataFormField dfb in userDataForm.VisibleProperties)
			{
				if(dfb.NameAttribute == "creationtime")
					continue;
				
				throw new InvalidOperationException(String.Format("Datafrom generated by UserTemplate cannot be processed as a ManagedRoster group because the datafrom has a non casted member [" + dfb.NameAttribute + "]"));
			}
			
			
			//creates the managed roster group
			
			
			DataForm created =  null;
			// Member and owner groups are carried over from the input roster.
			ManagedRoster mrCreated = new   ManagedRoster(created, mr.MemberGroup, mr.OwnerGroup);
			return mrCreated;
		}
		
		public ManagedRoster CreateManagedRoster(JabberID jid, string displayName, string description, bool broadcastEnabled, bool broadcastOffline, bool prioritizedGroup)
		{
			DataForm template = NewUserTemplate;
			// Every field is filled, so each one gets exactly one value from the switch below.
			template.FillAllFields();
			
			foreach (DataFormField field in template.Fields)
			{
				switch (field.NameAttribute)
				{
					case "jid":field.V.AddString(jid.ToString());break;
					case "header":field.V.AddString(displayName);break;
					case "description":field.V.AddString(description);break;
					// Booleans go to the server as "1" or "0".
					case "delivered":field.V.AddString((broadcastEnabled)? "1":"0");break;
					case "delivered_offline":field.V.AddString((broadcastOffline)? "1":"0");break;
					case "disco_local_type": field.V.AddString("contact-roster");break;
					case "is_prioritized": field.V.AddString((prioritizedGroup)? "1":"0");break;
					
					// The local clock is used, in the pattern yyyyMMddTHH:mm:ss, with no time-zone
					// marker.
					case "creationtime":field.V.AddString(DateTime.Now.ToString("yyyyMMddTHH:mm:ss"));break;
					// Unknown fields get an empty string, so no field is left without a value.
					default:field.V.AddString("");break;
				}
			}
			
			
			return this.CreateManagedRoster(new ManagedRoster(template, null, null));
		}
		
		/// <summary>
		/// Same as the overload above, but with no is_prioritized case, so that field falls to the
		/// default empty string.
		/// </summary>
		public ManagedRoster CreateManagedRoster(JabberID jid, string displayName, string description, bool broadcastEnabled, bool broadcastOffline)
		{
			DataForm template = NewUserTemplate;
			template.FillAllFields();
			
			foreach (DataFormField field in template.Fields)
			{
				switch (field.NameAttribute)
				{
					case "jid":field.V.AddString(jid.ToString());break;
					case "header":field.V.AddString(displayName);break;
					case "description":field.V.AddString(description);break;
					case "delivered":field.V.AddString((broadcastEnabled)? "1":"0");break;
					case "delivered_offline":field.V.AddString((broadcastOffline)? "1":"0");break;
					case "disco_local_type": field.V.AddString("contact-roster");break;
					
					case "creationtime":field.V.AddString(DateTime.Now.ToString("yyyyMMddTHH:mm:ss"));break;
					default:field.V.AddString("");break;
				}
			}
			
			
			return this.CreateManagedRoster(new ManagedRoster(template, null, null));
		}
		
		public void DeleteManagedRoster(ManagedRoster mr)
		{
		}
		
		public void DeleteManagedRoster(JabberID managedRosterName)
		{
		}
		
		public ManagedRosters GetManagedRosters()
		{
			return null;
		}
		#endregion

		#region global settings
		private ManagedRosterGlobalSettingsControlBase _globalSettingsControl;
		#endregion
	}
}
