/*
 * Records where each known image key sits in an ImageList, so callers can use plain integer
 * indexes. Every field starts at -1. Fill overwrites only the fields whose key is present in the
 * list, and other keys are ignored. Either construct an instance from an ImageList, or create an
 * empty one and call Fill later.
 */
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client {
	/// <summary>
	/// One int field per recognised image key, each holding that image's position in the list last
	/// passed to Fill.
	/// </summary>
	internal class ImageIndexes {

		/// <summary>
		/// -1 is the value a field keeps when no image with its key was found.
		/// </summary>
		internal int Clear = -1;
		internal int Delete = -1;
		internal int Filter = -1;
		internal int Save = -1;
		internal int Search = -1;
		internal int Stop = -1;
		internal int Properties = -1;
		internal int Conference = -1;
		internal int LicenseValid = -1;
		internal int LicenseViolation = -1;
		internal int LicenseWarning = -1;
		internal int Management = -1;
		internal int Open = -1;
		internal int Password = -1;
		internal int Play = -1;
		internal int Policies = -1;
		internal int Policy = -1;
		internal int Port = -1;
		internal int Report = -1;
		internal int Reports = -1;
		internal int Repository = -1;
		internal int Roster = -1;
		internal int Server = -1;
		internal int ServerConnected = -1;
		internal int ServerFailed = -1;
		internal int ServerInvalid = -1;
		internal int Servers = -1;
		internal int ServerToServer = -1;
		internal int DrareTroLogo = -1;
		internal int DrareTroServer = -1;
		internal int Trace = -1;
		internal int User = -1;
		internal int UserNew = -1;
		internal int UserOnline = -1;
		internal int Users = -1;

		/// <summary>
		/// All fields stay at -1 until Fill is called on this instance.
		/// </summary>
		internal ImageIndexes() {

		}

		/// <summary>
		/// Equivalent to the empty constructor followed by Fill(this, imageList).
		/// </summary>
		internal ImageIndexes(ImageList imageList) {
			Fill(this, imageList);
		}

		/// <summary>
		/// Can be called again on a filled instance. Fields whose key is missing from the new list
		/// keep their earlier values and are not reset to -1.
		/// </summary>
		internal static void Fill(ImageIndexes indexes, ImageList imageList) {
			// Each key in the list is matched against the case labels. Keys with no matching
			// label, including images added without a key, change nothing.
			foreach (string key in imageList.Images.Keys) {
				// Matching is exact and case-sensitive, so a key such as "clear" leaves Clear at
				// -1.
				switch (key) {
					// Each case looks up the position of its own key. For a list holding "Save"
					// then "Clear", Save becomes 0 and Clear becomes 1, and every other field
					// stays -1.
					case "Clear": indexes.Clear = imageList.Images.IndexOfKey(key); break;
					case "Conference": indexes.Conference = imageList.Images.IndexOfKey(key); break;
					case "Delete": indexes.Delete = imageList.Images.IndexOfKey(key); break;
					case "Filter": indexes.Filter = imageList.Images.IndexOfKey(key); break;
					case "LicenseValid": indexes.LicenseValid = imageList.Images.IndexOfKey(key); break;
					case "LicenseViolation": indexes.LicenseViolation = imageList.Images.IndexOfKey(key); break;
					case "LicenseWarning": indexes.LicenseWarning = imageList.Images.IndexOfKey(key); break;
					case "Management": indexes.Management = imageList.Images.IndexOfKey(key); break;
					case "Open": indexes.Open = imageList.Images.IndexOfKey(key); break;
					case "Password": indexes.Password = imageList.Images.IndexOfKey(key); break;
					case "Play": indexes.Play = imageList.Images.IndexOfKey(key); break;
					case "Policies": indexes.Policies = imageList.Images.IndexOfKey(key); break;
					case "Policy": indexes.Policy = imageList.Images.IndexOfKey(key); break;
					case "Port": indexes.Port = imageList.Images.IndexOfKey(key); break;
					case "Properties": indexes.Properties = imageList.Images.IndexOfKey(key); break;
					case "Report": indexes.Report = imageList.Images.IndexOfKey(key); break;
					case "Reports": indexes.Reports = imageList.Images.IndexOfKey(key); break;
					case "Repository": indexes.Repository = imageList.Images.IndexOfKey(key); break;
					case "Roster": indexes.Roster = imageList.Images.IndexOfKey(key); break;
					case "Save": indexes.Save = imageList.Images.IndexOfKey(key); break;
					case "Search": indexes.Search = imageList.Images.IndexOfKey(key); break;
					case "Server": indexes.Server = imageList.Images.IndexOfKey(key); break;
					case "ServerConnected": indexes.ServerConnected = imageList.Images.IndexOfKey(key); break;
					case "ServerFailed": indexes.ServerFailed = imageList.Images.IndexOfKey(key); break;
					case "ServerInvalid": indexes.ServerInvalid = imageList.Images.IndexOfKey(key); break;
					case "Servers": indexes.Servers = imageList.Images.IndexOfKey(key); break;
					case "ServerToServer": indexes.ServerToServer = imageList.Images.IndexOfKey(key); break;
					case "DrareTroLogo": indexes.DrareTroLogo = imageList.Images.IndexOfKey(key); break;
					case "DrareTroServer": indexes.DrareTroServer = imageList.Images.IndexOfKey(key); break;
					case "Stop": indexes.Stop = imageList.Images.IndexOfKey(key); break;
					case "Trace": indexes.Trace = imageList.Images.IndexOfKey(key); break;
					case "User": indexes.User = imageList.Images.IndexOfKey(key); break;
					case "UserNew": indexes.UserNew = imageList.Images.IndexOfKey(key); break;
					case "UserOnline": indexes.UserOnline = imageList.Images.IndexOfKey(key); break;
					// A new field needs a matching case label here, or it stays at -1.
					case "Users": indexes.Users = imageList.Images.IndexOfKey(key); break;
				}
			}
		}
	}
}
