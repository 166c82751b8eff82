using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public partial class ManagedRosterFactory
	{
		/// <summary>
		/// The fields of the user template that a managed roster fills.
		/// </summary>
		private static readonly string[] RosterTemplateFields = { "jid", "is_internal", "header", "description", "delivered", "delivered_offline", "disco_local_type", "is_prioritized" };

		/// <summary>
		/// The connection the roster management requests of this factory's rosters go through.
		/// </summary>
		internal ManagedRosterFactory SBConnection
		{
			get { return this; }
		}

		/// <summary>
		/// The server's form for a new managed roster member, fetched on every read.
		/// </summary>
		public DataForm NewUserTemplate
		{
			get { return GetCommandForm(Command_GetNewUserTemplate, FullManagedRostersNodeAddress); }
		}

		/// <summary>
		/// The server's form of the global managed roster settings, kept until the template cache
		/// is cleared.
		/// </summary>
		public DataForm GlobalSettingsTemplate
		{
			get
			{
				if (!_templateCacheValid)
					PopulateTemplateCache();
				return _globalSettingsTemplate;
			}
		}

		/// <summary>
		/// A roster for the group; its items and owners are read from the server on first use.
		/// </summary>
		public ManagedRoster GetFullGroup(JabberID groupJID)
		{
			return new ManagedRoster(this, groupJID);
		}
	}
}
