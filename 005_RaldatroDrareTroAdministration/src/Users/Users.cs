using System.Collections;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.Users
{
	/// <summary>
	/// Built on Hashtable, so the base members stay callable next to the typed Add, Contains and
	/// Item overloads. Hashtable rejects a null key.
	/// </summary>
	public class Users : Hashtable
	{
		public Users()
		{
			
		}

		public void Add(User u)
		{
			
		}

		public bool Contains(JabberID jid)
		{
			return false;
		}

		public User Item(JabberID jid)
		{
			return null;
		}

		public JabberIDCollection GetCollection()
		{
			return null;
		}
	}
}
