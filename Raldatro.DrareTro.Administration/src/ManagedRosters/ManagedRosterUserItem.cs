/*
 * Holds a user member of a managed roster. The base item keeps the user's address, and this class
 * adds a display name and whether the user is internal; neither can change after construction.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
  public class ManagedRosterUserItem : ManagedRosterItem
  {
    private string _displayName;
    private bool _isInternalUser;

    public ManagedRosterUserItem(JabberID userJID, bool isInternal)
      : base(userJID)
    {
      // Without an explicit name, the display name is the user part of the address.
      this._displayName = userJID.UserName;
      this._isInternalUser = isInternal;
    }

    public ManagedRosterUserItem(JabberID userJID, string dspName, bool isInternal)
      : base(userJID)
    {
      this._displayName = dspName;
      this._isInternalUser = isInternal;
    }

    public string DisplayName
    {
      get
      {
        return this._displayName;
      }
    }

    public bool IsInternalUser
    {
      get
      {
        return this._isInternalUser;
      }
    }
  }
}
