using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Administration.Users;

namespace Raldatro.DrareTro.Administration.PacketLogging
{
	/// <summary>
	/// Client for the packet logging service: reads and edits which packet types are logged, and
	/// searches logged packets. Whether permissions have been checked and whether settings have
	/// been received are tracked per instance.
	/// </summary>
	public class PacketLogManager : SecureConnectedAdminBase 
	{
		#region Command and Variable Names
		/// <summary>
		/// variable name for conversation thread identifier
		/// </summary>
		public const string ConversationThreadIDVarName = "conversationThreadID";

		/// <summary>
		/// variable name for primary user's domain
		/// </summary>
		public const string PrimaryUserDomainVarName = "primaryUserDomain";

		/// <summary>
		/// variable name for primary user's name
		/// </summary>
		public const string PrimaryUserNameVarName = "primaryUserName";

		/// <summary>
		/// variable name for primary user's resource name
		/// </summary>
		public const string PrimaryUserResourceVarName = "primaryUserResource";

		/// <summary>
		/// variable name for secondary user's domain
		/// </summary>
		public const string SecondaryUserDomainVarName = "secondaryUserDomain";

		/// <summary>
		/// variable name for secondary user's name
		/// </summary>
		public const string SecondaryUserNameVarName = "secondaryUserName";
		
		/// <summary>
		/// variable name for secondary user's resource name
		/// </summary>
		public const string SecondaryUserResourceVarName = "secondaryUserResource";

		/// <summary>
		/// variable name for packet log start date
		/// </summary>
		public const string StartDateVarName = "startDate";

		/// <summary>
		/// variable name for packet log end date
		/// </summary>
		public const string EndDateVarName = "endDate";

		/// <summary>
		/// variable name for smallest packet return size in kilobytes
		/// </summary>
		public const string SmallestPacketSizeVarName = "smallestPacketSize";

		/// <summary>
		/// variable name for the biggest packet size in kilobytes
		/// </summary>
		public const string BiggestPacketsSizeVarName = "biggestPacketSize";

		/// <summary>
		/// variable name for the maximum packets returned
		/// </summary>
		public const string MaximumPacketsReturnedVarName = "maxPacketsReturned";

		/// <summary>
		/// variable name for page size
		/// </summary>
		public const string PageSizeVarName = "pageSize";

		/// <summary>
		/// variable name for the page number
		/// </summary>
		public const string PageNumberVarName = "pageNumber";
		
		/// <summary>
		/// variable name to set component logging
		/// </summary>
		public const string ComponentLogging = "ComponentLogging";

		/// <summary>
		/// variable name to set iq packet logging
		/// </summary>
		public const string IQLogging = "IQLoggingLogging";

		/// <summary>
		/// variable name to set presence packet logging
		/// </summary>
		public const string PresenceLogging = "PresenceLogging";

		/// <summary>
		/// variable name to set message packet logging
		/// </summary>
		public const string MessageLogging = "MessageLogging";


		/// <summary>
		/// Command to edit the settings to what logging is enabled
		/// </summary>
		public const string EditLogSettingsCommand	= "administration.serversettings.logging.edit";

		/// <summary>
		/// Command to enumerate what logging is enabled
		/// </summary>
		public const string EnumerateLogSettingsCommand	= "administration.serversettings.logging.enumerate";

		/// <summary>
		/// Command to get the logged packets
		/// </summary>
		public const string GetLoggedDataCommand	= "administration.logging.history.get";
		#endregion

		#region Class fields
		/// <summary>
		/// Cached addresses of the server admin node and the packet logging node.
		/// </summary>
		JabberID _fullServerAdminAddress, _fullServerloggingAddress;

		/// <summary>
		/// True: Permission to enumerate logging settings
		/// </summary>
		bool _canEnumeratePacketLoggingSettings;

		/// <summary>
		/// True: Permissions to edit logging settings
		/// </summary>
		bool _canEditPacketLoggingSettings;

		/// <summary>
		/// True: Permission to get Log data
		/// </summary>
		bool _canGetLoggedData;

		/// <summary>
		/// True: <see cref="Chat"/> permissions have been checked in this session
		/// </summary>
		bool _hasCheckedPermissions;

		/// <summary>
		/// True: Logging settings have been received
		/// </summary>
		bool _hasGottenSettings;

		/// <summary>
		/// Store the logging flags after retrieving the per-method settings.
		/// </summary>
		bool _iqLoggingEnabled,
			_presenceLoggingEnabled,
			_messageLoggingEnabled,
			_componentLoggingEnabled;

		/// <summary>
		/// A local copy of the <see cref="RecordLimitAndPagingExtension"/> used to determine the number of records per
		/// page, the number of pages and the current page number.
		/// </summary>
		RecordLimitAndPagingExtension _paging;
		#endregion

		/// <summary>
		/// NoInlining keeps this constructor as its own stack frame. Without the attribute the JIT
		/// may inline it into the caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PacketLogManager(Session connection) : base(null, null, null, null, null)
		{
			Cnn = connection;
		}

		/// <summary>
		/// The list of fields required for a search of log data.
		/// </summary>
		public DataForm GetLoggedPacketSearchCriteria
		{
			// NoInlining keeps this getter as its own stack frame. Without the attribute the JIT
			// may inline it into the caller.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The history command's information carries its search form and its paging.
				Core.IQ.Disco.DiscoveryInfoResponse info = GetExtensions();
				if (!info.Extensions.Contains(typeof(DataForm)))
					throw new AdminServiceBadResultException(GetLoggedDataCommand);
				return (DataForm)info.Extensions[typeof(DataForm)];
			}
		}

		/// <summary>
		/// Requests the <see cref="RecordLimitAndPagingExtension"/> extension from the component, with the command's information it came in
		/// </summary>
		private Core.IQ.Disco.DiscoveryInfoResponse GetExtensions()
		{
			Core.IQ.Disco.DiscoveryInfoResponse info = (Core.IQ.Disco.DiscoveryInfoResponse)SendAndReceive(new Core.IQ.Disco.DiscoveryInfoRequest(FullServerLoggingNodeAddress, GetLoggedDataCommand));
			_paging = (RecordLimitAndPagingExtension)info.Extensions[typeof(RecordLimitAndPagingExtension)] ?? new RecordLimitAndPagingExtension();
			return info;
		}


		/// <summary>
		/// Takes a <see cref="DataSubmit"/> instance and conducts the search.
		/// </summary>
		/// <param name="ds"></param>
		/// <returns></returns>
		public PacketLogSearcher Search(DataSubmit ds)
		{
			if (_paging == null)
				GetExtensions();
			return new PacketLogSearcher(this, ds, (RecordLimitAndPagingExtension)_paging.Clone());
		}

		#region Logging Methods

		/// <summary>
		/// Returns the packet logging settings from the packet logging component
		/// </summary>
		private void GetLoggingSettings()
		{
			ExecuteCommandResponse response = (ExecuteCommandResponse)SendAndReceive(new DatasetEnabledCommandRequest(EnumerateLogSettingsCommand, FullServerAdminNodeAddress));
			_iqLoggingEnabled = response.Package.ItemByNameAsBoolean(IQLogging, false);
			_presenceLoggingEnabled = response.Package.ItemByNameAsBoolean(PresenceLogging, false);
			_messageLoggingEnabled = response.Package.ItemByNameAsBoolean(MessageLogging, false);
			_componentLoggingEnabled = response.Package.ItemByNameAsBoolean(ComponentLogging, false);
			_hasGottenSettings = true;
		}

		/// <summary>
		/// True: IQ packet logging is enabled
		/// </summary>
		public bool IQPacketLoggingEnabled
		{
			get
			{ 
				if (!_hasGottenSettings) GetLoggingSettings();
				return _iqLoggingEnabled; 
			}
		}

		/// <summary>
		/// True: Presence packet logging is enabled
		/// </summary>
		public bool PresencePacketLoggingEnabled
		{
			get
			{ 
				if (!_hasGottenSettings) GetLoggingSettings();
				return _presenceLoggingEnabled; 
			}
		}

		/// <summary>
		/// True: Message packet logging is enabled
		/// </summary>
		public bool MessagePacketLoggingEnabled
		{
			get
			{ 
				if (!_hasGottenSettings) GetLoggingSettings();
				return _messageLoggingEnabled; 
			}
		}

		/// <summary>
		/// True: Component packet logging is enabled
		/// </summary>
		public bool ComponentPacketLoggingEnabled
		{
			get
			{ 
				if (!_hasGottenSettings) GetLoggingSettings();
				return _componentLoggingEnabled; 
			}
		}

		/// <summary>
		/// True: Permission to get logged packets from packet logging service
		/// False: Don't have permission to get logged packets from packet logging service
		/// </summary>
		public bool CanGetLoggedPacketData
		{
			get
			{
				if (!_hasCheckedPermissions) CheckPermissions();
				return _canGetLoggedData;
			}
		}

		/// <summary>
		/// True: Permission to enumerate packet logging settings from packet logging service
		/// False: Don't have permission to enumerate packet logging settings from packet logging service
		/// </summary>
		public bool CanEnumeratePacketLoggingSettings
		{
			get
			{ 
				if (!_hasCheckedPermissions) CheckPermissions();
				return _canEnumeratePacketLoggingSettings;
			}
		}

		/// <summary>
		/// True: Permission to edit packet logging settings
		/// False: Don't have permission to edit packet logging settings
		/// </summary>
		public bool CanEditPacketLoggingSettings
		{
			get
			{ 
				if (!_hasCheckedPermissions) CheckPermissions();
				return _canEditPacketLoggingSettings; 
			}
		}

		/// <summary>
		/// Verifies the user has permission to call packet logging commands, such as enumerate logging settings,
		/// edit logging settings and get logged packets.
		/// </summary>
		private void CheckPermissions()
		{
			_canEnumeratePacketLoggingSettings = CheckPermissionImpl(AdministrativeDrareTroNamespaces.EnumerateServerLoggingSettings, FullServerAdminNodeAddress);
			_canEditPacketLoggingSettings = CheckPermissionImpl(AdministrativeDrareTroNamespaces.EditServerLoggingSettings, FullServerAdminNodeAddress);
			_canGetLoggedData = CheckPermissionImpl(AdministrativeDrareTroNamespaces.PacketLoggingReport, FullServerLoggingNodeAddress);
			_hasCheckedPermissions = true;
		}

		/// <summary>
		/// Return the <see cref="JabberID"/> of the packet logging server.
		/// </summary>
		internal JabberID FullServerLoggingNodeAddress
		{
			get { return _fullServerloggingAddress ?? (_fullServerloggingAddress = new JabberID("logging", AdminGatewayAddress.Server, string.Empty)); }
		}

		/// <summary>
		/// Returns the administrative address for the system
		/// </summary>
		internal JabberID FullServerAdminNodeAddress
		{
			get { return _fullServerAdminAddress ?? (_fullServerAdminAddress = new JabberID("serverconfiguration", AdminGatewayAddress.Server, string.Empty)); }
		}

		/// <summary>
		/// Called for users to set the packet logging settings on the packet logging service
		/// </summary>
		/// <param name="iq">True: turn IQ packet logging on, False: turn IQ packet logging off</param>
		/// <param name="presence">True: turn presence packet logging on, False: turn presence packet logging off</param>
		/// <param name="message">True: turn message packet logging on, False: turn message packet logging off</param>
		/// <param name="component">True: turn component packet logging on, False: turn component packet logging off</param>
		public void SetPacketLoggingSettings(bool iq, bool presence, bool message, bool component)
		{
			DatasetEnabledCommandRequest request = new DatasetEnabledCommandRequest(EditLogSettingsCommand, FullServerAdminNodeAddress);
			request.Package.Add(IQLogging, iq);
			request.Package.Add(PresenceLogging, presence);
			request.Package.Add(MessageLogging, message);
			request.Package.Add(ComponentLogging, component);
			SendAndReceive(request);
			_hasGottenSettings = false;
		}
		#endregion
	}
}
