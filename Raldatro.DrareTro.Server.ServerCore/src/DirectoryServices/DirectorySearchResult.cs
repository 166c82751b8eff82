
namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices {
	/// <summary>
	/// Represents a search result from a DirectorySearcher.
	/// </summary>
	[Trace.Traceable(Trace.TraceLevel.Verbose)]
	public class DirectorySearchResult {

		/// <summary>
		/// Set only in the constructor; the other properties pass through to it and throw if it is
		/// null.
		/// </summary>
		private DirectoryEntry _entry;

		/// <summary>
		/// Internal constructor. Development code is not intended to use this object, currently.
		/// </summary>
		/// <param name="entry">The corresponding DirectoryEntry.</param>
		internal DirectorySearchResult(DirectoryEntry entry) {
			DirectoryEntry = entry;
		}
	
		/// <summary>
		/// Gets the corresponding DirectoryEntry object.
		/// </summary>
		public DirectoryEntry DirectoryEntry {
			get {
                    return _entry;
              }
			private set {
				_entry = value;
			}
		}
	
		/// <summary>
		/// Gets the path of the DirectoryEntry.
		/// </summary>
		public string Path {
			get {
				return this.DirectoryEntry.Path;
			}
		}
	
		/// <summary>
		/// Gets the distinguished name of the DirectoryEntry.
		/// </summary>
		public string Dn {
			get {
				return this.DirectoryEntry.Dn;
			}
		}
	
		/// <summary>
		/// Gets a PropertyCollection of the attributes contained
		/// in the DirectoryEntry.
		/// </summary>
		public PropertyCollection Properties {
			get {
				return this.DirectoryEntry.Properties;
			}
		}
	
		/// <summary>
		/// Path on the first line, followed by whatever PropertyCollection.ToString returns.
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
			strBuilder.AppendFormat("{0}\n",Path);
			strBuilder.Append(Properties.ToString());
			return strBuilder.ToString();
		}
	}
}
