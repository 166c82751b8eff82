/*
 * Administers the managed roster groups of a domain through commands and discovery sent to a
 * managedrosters node at the admin gateway's server. The base constructor gets null discovery
 * category, type and feature values. Permission checks run on first use: the base check runs
 * first, then the node's features set one flag for each kind of roster operation. The global
 * settings form and its control are fetched once and kept until ClearTemplateCache or
 * SetGlobalSettings invalidates them. Roster commands go through RunCommand or RunDatasetCommand,
 * which throw AdminServiceBadResultException when the reply is not of the expected kind.
 */
using System;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.IQ.Commands;

using Raldatro.DrareTro.Core.IQ.Disco;



namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public partial class ManagedRosterFactory : SecureConnectedAdminBase
	{
		#region Constructors

		public ManagedRosterFactory(Session connection) : 
			base(connection, null, null, null, null)
		{
		}

		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Each Can... property runs the permission check on first read. After that it returns the
		/// stored flag without asking the server again.
		/// </summary>
		public bool CanEnumerateManagedRosters
		{
			get
			{
				// The call resolves to the CheckPermissions override below, which also runs the
				// base check.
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

		#region Protected/Public Methods

		/// <summary>
		/// The base check runs first and throws if the component's discovery info cannot be read.
		/// The flags are only ever set to true here, so calling this method again never clears a
		/// permission it granted earlier.
		/// </summary>
		public override void CheckPermissions()
		{
			base.CheckPermissions();

			// The managed rosters node lists, as its features, the roster commands the account may
			// run.
			DiscoveryInfoRequest discoInfo = new DiscoveryInfoRequest(FullManagedRostersNodeAddress);

			// A direct cast, so a reply of another packet type throws InvalidCastException. A null
			// reply fails on the Features read below.
			DiscoveryInfoResponse discoResponse = (DiscoveryInfoResponse)this.XMPPConnection.Send(discoInfo);

			if (discoResponse.Features.Contains(AdministrativeDrareTroNamespaces.EnumerateRosterGroups))
			{
				_canEnumerateManagedRosters = true;
			}

			if (discoResponse.Features.Contains(AdministrativeDrareTroNamespaces.CreateRosterGroups))
			{
				_canCreateManagedRosters = true;
			}

			if (discoResponse.Features.Contains(AdministrativeDrareTroNamespaces.DeleteRosterGroups))
			{
				_canDeleteManagedRosters = true;
			}

			if (discoResponse.Features.Contains(AdministrativeDrareTroNamespaces.ModifyRosterGroups))
			{
				_canModifyManagedRosters = true;
			}
			
			if (discoResponse.Features.Contains(AdministrativeDrareTroNamespaces.ModifyManagedRosterOwnerGroupMembers))
			{
				_canModifyManagedRosterOwners = true;
			}

			if (discoResponse.Features.Contains(AdministrativeDrareTroNamespaces.ModifyManagedRosterItemGroupMembers))
			{
				_canModifyManagedRosterItems = true;
			}
			

		}

		#endregion
		
		#region Private Fields
		
		/// <summary>
		/// Holds the list from the last GetManagedRosters call, which replaces it on every call.
		/// </summary>
		private ManagedRosters _managedRosters;
		private bool _cacheValid;
		/// <summary>
		/// Permission flags. They stay false until CheckPermissions finds the matching feature on
		/// the managed rosters node.
		/// </summary>
		private bool _canEnumerateManagedRosters;
		private bool _canModifyManagedRosters;
		private bool _canCreateManagedRosters;
		private bool _canDeleteManagedRosters;
		private bool _canModifyManagedRosterItems;
		private bool _canModifyManagedRosterOwners;
		private bool _hasCheckedPermissions;
		/// <summary>
		/// False until PopulateTemplateCache completes. ClearTemplateCache and SetGlobalSettings
		/// set it back to false.
		/// </summary>
		private bool _templateCacheValid;
		
		#endregion

		#region Public Methods
		#region ADMLDataform Methods anre Fields
		
		/// <summary>
		/// Reads the global settings form and builds the settings control of the type the server
		/// names for its user manager.
		/// </summary>
		private void PopulateTemplateCache()
		{
			// ExecuteCommandImpl throws on an error answer or a reply that is not a command
			// response. In that case the cache stays invalid, and the next read of
			// GlobalSettingsControl tries again.
			ExecuteCommandResponse response = ExecuteCommandImpl(Command_GetGlobalSettingsInfo, FullManagedRostersNodeAddress);
			DataForm form = new DataForm();
			// A reply with no "x" item leaves the template as an empty form instead of failing.
			System.Xml.XmlElement x = response.Package.ItemByNameAsXml("x");
			if (x != null)
				form.ReadFormFromXML(x);
			_globalSettingsTemplate = form;

			string typeName = response.Package.ItemByNameAsText("TypeName", null);
			// The type name is joined to the assembly name. For example, TypeName "A.B" and
			// AssemblyName "Asm" give "A.B, Asm". Type.GetType is called with throwOnError false,
			// so an unknown type yields null, and the plain ManagedRosterGlobalSettingsControlBase
			// is used instead.
			Type controlType = typeName == null ? null : Type.GetType(typeName + ", " + response.Package.ItemByNameAsText("AssemblyName", string.Empty), false);
			// The existing control is kept when the server names the same type again. Otherwise a
			// new one is created, which needs a public parameterless constructor. A type that does
			// not derive from ManagedRosterGlobalSettingsControlBase throws InvalidCastException
			// in the cast.
			if (_globalSettingsControl == null || controlType != _globalSettingsControl.GetType())
				_globalSettingsControl = controlType == null ? new ManagedRosterGlobalSettingsControlBase() : (ManagedRosterGlobalSettingsControlBase)Activator.CreateInstance(controlType);
			_templateCacheValid = true;
		}

		/// <summary>
		/// Runs one of the managed roster commands at the managed rosters node with the named text
		/// values, and the form, if one is given, as its data.
		/// </summary>
		internal ExecuteCommandResponse RunCommand(string command, DataSubmit form, params string[] namesAndValues)
		{
			// Arguments are read in name/value pairs. An odd trailing name is ignored: ("a", "1",
			// "b") adds only a=1.
			ExecuteCommandRequest request = new ExecuteCommandRequest(command, FullManagedRostersNodeAddress);
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				request.Package.Add(namesAndValues[i], namesAndValues[i + 1]);
			if (form != null)
				request.AddExtension(form);
			ExecuteCommandResponse response = SendAndReceive(request) as ExecuteCommandResponse;
			if (response == null)
				throw new AdminServiceBadResultException(command);
			return response;
		}

		/// <summary>
		/// Runs one of the managed roster commands that answer with a dataset.
		/// </summary>
		internal System.Data.DataSet RunDatasetCommand(string command, params string[] namesAndValues)
		{
			// Each name/value pair becomes a child element of a "parameters" element, such as
			// <parameters><name>value</name></parameters>. Names that are not valid XML element
			// names throw. An odd trailing name is dropped, as in RunCommand.
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlElement parms = doc.CreateElement("parameters");
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				parms.AppendChild(doc.CreateElement(namesAndValues[i])).InnerText = namesAndValues[i + 1];
			return DoOperationImpl(command, parms, FullManagedRostersNodeAddress);
		}
		
		public const string UserTemplateTitle = "UserTemplate";
		public const string RoleTemplateTitle = "RoleTemplate";
		
		/// <summary>
		/// Only marks the cache stale. The form and control are fetched again on the next read of
		/// GlobalSettingsControl.
		/// </summary>
		public void ClearTemplateCache()
		{
			_templateCacheValid = false;
		}

		/// <summary>
		/// Command node names sent to the managed rosters node. Every one shares the
		/// administration.managedrostergroups. prefix.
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
			get
			{
				// The first read, or the first read after the cache is cleared, makes a round trip
				// to the server.
				if (!_templateCacheValid)
					PopulateTemplateCache();
				return _globalSettingsControl;
			}
		}
		#endregion

		#region private iq set node and addresses
		
		internal JabberID FullManagedRostersNodeAddress
		{
			// A new JabberID is built on every read. Its user part is managedrosters, its server
			// part is the gateway's server, and its resource is empty. For a session domain of
			// example.org, the gateway is administration.example.org.
			get{return new JabberID("managedrosters", AdminGatewayAddress.Server, string.Empty);}
		}
		#endregion
		
		public void SetGlobalSettings(DataForm frm)
		{
			// The form travels as a request extension, not in the command package.
			ExecuteCommandRequest request = new ExecuteCommandRequest(Command_SetGlobalSettings, FullManagedRostersNodeAddress);
			request.AddExtension(frm);
			// SendAndReceive throws on an error answer. Otherwise the reply is not inspected.
			SendAndReceive(request);
			// The stored settings control and template may no longer match the server, so the next
			// read fetches them again.
			_templateCacheValid = false;
		}





		public ManagedRoster Save(ManagedRoster mr)
		{
			// The same template check runs again inside CreateManagedRoster, so Save has the same
			// effect as calling CreateManagedRoster directly.
			ValidateRoster(mr);
			
			return CreateManagedRoster(mr);
		}
		
		private void ValidateRoster(ManagedRoster mr)
		{
			#region isNewDataForm check
			//check for properties not common to both.
			DataForm userDataForm = this.NewUserTemplate;
			
			foreach (DataField dfb in userDataForm.Fields)
			{
				// Every field of the new-user template must be the creationtime field, a hidden
				// field, a fixed field, or a name listed in RosterTemplateFields. The first field
				// that is none of these stops the loop with the throw below.
				if(dfb.Var == "creationtime" || dfb is HiddenField || dfb is FixedField || Array.IndexOf(RosterTemplateFields, dfb.Var) >= 0)
					continue;
				
				throw new InvalidOperationException(String.Format("Datafrom generated by UserTemplate cannot be processed as a ManagedRoster group because the datafrom has a non casted member [" + dfb.Var + "]"));
			}
			#endregion
		}
		
		public ManagedRoster CreateManagedRoster(ManagedRoster mr)
		{
			//check for properties not common to both.
			DataForm userDataForm = this.NewUserTemplate;
			
			// The roster is saved only when every field of the user template passes the same test
			// as in ValidateRoster.
			foreach (DataField dfb in userDataForm.Fields)
			{
				if(dfb.Var == "creationtime" || dfb is HiddenField || dfb is FixedField || Array.IndexOf(RosterTemplateFields, dfb.Var) >= 0)
					continue;
				
				throw new InvalidOperationException(String.Format("Datafrom generated by UserTemplate cannot be processed as a ManagedRoster group because the datafrom has a non casted member [" + dfb.Var + "]"));
			}
			
			
			//creates the managed roster group
			
			
			return mr.Save();
		}
		
		public ManagedRoster CreateManagedRoster(JabberID jid, string displayName, string description, bool broadcastEnabled, bool broadcastOffline, bool prioritizedGroup)
		{
			// The new roster is marked as a new item and passed through the template check and
			// Save like any other.
			return this.CreateManagedRoster(new ManagedRoster(this, NewOrUpdatedPackets.NEW_ITEM, jid, displayName, description, broadcastEnabled, broadcastOffline, prioritizedGroup));
		}
		
		public ManagedRoster CreateManagedRoster(JabberID jid, string displayName, string description, bool broadcastEnabled, bool broadcastOffline)
		{
			// Uses false for prioritizedGroup.
			return this.CreateManagedRoster(jid, displayName, description, broadcastEnabled, broadcastOffline, false);
		}
		
		public void DeleteManagedRoster(ManagedRoster mr)
		{
			DeleteManagedRoster(mr.Name);
		}
		
		public void DeleteManagedRoster(JabberID managedRosterName)
		{
			// The roster's name goes in the package under ManagedRoster.RosterGroupPackageName. A
			// failed or unexpected reply throws before the cache flag is cleared.
			RunCommand(Command_DeleteRosterGroup, null, ManagedRoster.RosterGroupPackageName, managedRosterName.ToString());
			_cacheValid = false;
		}
		
		/// <summary>
		/// The managed rosters of the domain, as the server lists them.
		/// </summary>
		public ManagedRosters GetManagedRosters()
		{
			// Always asks the server for the list. Whether the cache is valid does not decide
			// whether a request is made.
			_managedRosters = new ManagedRosters(this, RunDatasetCommand(Command_EnumerateAllRosterGroups));
			_cacheValid = true;
			return _managedRosters;
		}
		#endregion

		#region global settings
		/// <summary>
		/// Kept across template refreshes while the server keeps naming the same control type.
		/// </summary>
		private ManagedRosterGlobalSettingsControlBase _globalSettingsControl;
		private DataForm _globalSettingsTemplate;
		#endregion
	}
}
