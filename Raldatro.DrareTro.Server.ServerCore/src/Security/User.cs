using System;
using Raldatro.Caching;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	/// <summary>
	/// User Object for Users
	/// </summary>
	public class User : CacheItemBase
  {
    public User()
		{
		}

    public User(JabberID jid)
    {
      this.JID = jid;
    }

    public User(JabberID jid, string friendlyName, string phone, string email) : this(jid)
    {
      this._friendlyName = friendlyName;
      this.Phone = phone;
      this.Email = email;
    }

    public JabberID JID { get; set; }
    public string Phone { get; set; }
    public string Password { get; set; }
    public string Email { get; set; }
    private string _friendlyName = null;
    public string FriendlyName 
    {
      get
      {
        // With no friendly name set, the JID user name is shown instead, so this getter throws if
        // JID is null.
        if( string.IsNullOrEmpty(_friendlyName))
        {   
          return this.JID.UserName;
        }
        else
        {
          return _friendlyName;
        }
      }
      set
      { 
        if(string.Equals(this._friendlyName, value)) return;

        this._friendlyName = value;
      }
    }

    /// <summary>
    /// Implements key, must be implemented in all objects derived from CacheItemBase
    /// </summary>
    protected override string GetKey()
		{
      // The cache key comes from the JID, so JID must be set before the user is cached.
      return User.MakeKey(JID);
    }

    /// <summary>
    /// Static version to make key for specified JID
    /// </summary>
    public static string MakeKey(JabberID jid)
    {
      // The resource is dropped and case is folded, so "Bob@host/home" and "bob@host/work" map to
      // the same cache entry.
      return jid.JabberIDNoResource.ToString().ToLower();
    }
	}
}
