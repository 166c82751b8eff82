/*
 * Enumerates four user creation states, two of them marked as not anonymous.
 */
namespace Raldatro.Attributes
{
    public enum UserCreationStatus
    {
        Normal,
        NormalNotAnonymous,
        LoggedInNoRosterOrPresence,
        LoggedInNoRosterOrPresenceNotAnonymous
    }
}
