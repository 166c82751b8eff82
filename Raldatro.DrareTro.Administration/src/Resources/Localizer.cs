using System.Collections.Generic;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Messages of the multi-user chat administration, by name; an unknown name gives itself.
	/// </summary>
	public static class Localizer
	{
		/// <summary>
		/// Keys are matched with the default, case-sensitive comparer.
		/// </summary>
		private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>
		{
			{ "ErrorSubmitConfig", "The room configuration could not be submitted." },
			{ "NoConfigAvailable", "The room has no configuration form." },
			{ "UnableToDestroyMUCRoom", "Unable to destroy the chat room." },
			{ "UnableToGetAffiliates", "Unable to get the affiliates of the chat room." },
			{ "UnableToGetChangeAffiliation", "Unable to change the affiliation of the users." },
			{ "UnableToGetChangeRole", "Unable to change the role of the users." },
			{ "UnableToGetConfig", "Unable to get the configuration of the chat room." },
			{ "UnableToGetMUCDetails", "Unable to get the details of the chat room." },
			{ "UnableToGetOccupants", "Unable to get the occupants of the chat room." },
			{ "UnableToGetSubmitConfig", "Unable to submit the configuration of the chat room." },
		};

		/// <summary>
		/// An unknown name is returned as the message itself instead of throwing; a null name
		/// throws ArgumentNullException.
		/// </summary>
		public static string GetString(string name)
		{
			string value;
			return _strings.TryGetValue(name, out value) ? value : name;
		}
	}

	public static class ErrorResources
	{
		/// <summary>
		/// A const string is copied into every assembly that uses it, so changing the text needs
		/// those assemblies rebuilt.
		/// </summary>
		public const string NullConnectionDetectedDrareTroUserGroupControls = "No connection to a DrareTro server is set for the user and group controls.";
	}
}
