/*
 * Holds User objects in a Hashtable keyed by the string form of each JabberID, so a second user
 * with the same JID replaces the first rather than duplicating it.
 */
using System.Collections;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.Users
{
	public class Users : Hashtable
	{
		public Users()
		{
			
		}

		/// <summary>
		/// One user per row of the named table of a command's result, the JID in the given column.
		/// </summary>
		public Users(UserFactory factory, System.Data.DataSet ds, string tableName, string command, string jidColumn, JabberID owner)
		{
			foreach (System.Data.DataRow row in ds.Tables[tableName].Rows)
				this.Add(new User(factory, new JabberID(System.Convert.ToString(row[jidColumn]))));
		}

		/// <summary>
		/// Renamed so the int indexer does not clash with the Item method below.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("UserAt")]
		public User this[int index]
		{
			// Copies Values on every call; Hashtable order is not insertion order, so an index
			// does not mean the n-th user added.
			get { return (User)new ArrayList(Values)[index]; }
		}

		public void Add(User u)
		{
			// The indexer setter overwrites an existing key, where Hashtable.Add would throw.
			this[u.JabberID.ToString()] = u;
		}

		public bool Contains(JabberID jid)
		{
			return base.Contains(jid.ToString());
		}

		public User Item(JabberID jid)
		{
			// Yields null when no user has this JID.
			return (User)base[jid.ToString()];
		}

		public JabberIDCollection GetCollection()
		{
			JabberIDCollection jids = new JabberIDCollection();
			foreach (User u in Values)
				jids.Add(u.JabberID);
			return jids;
		}
	}
}
