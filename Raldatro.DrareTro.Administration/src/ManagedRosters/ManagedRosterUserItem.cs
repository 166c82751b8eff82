using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
  /// <summary>
  /// A group member that is a single user, internal or external.
  /// </summary>
  public class ManagedRosterUserItem : ManagedRosterItem
  {
    private string _displayName;
    private bool _isInternalUser;

    public ManagedRosterUserItem(JabberID tmpJID, bool isInternal)
      : base(tmpJID)
    {
      // The display name defaults to the user part of the JID.
      this._displayName = tmpJID.UserName;
      this._isInternalUser = isInternal;
    }

    public ManagedRosterUserItem(JabberID tmpJID, string dspName, bool isInternal)
      : base(tmpJID)
    {
      this._displayName = dspName;
      this._isInternalUser = isInternal;
    }

    public string DisplayName
    {
      get
      {
        return this._displayName; ;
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
