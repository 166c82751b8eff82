// Stand-in (no sign-in service here): what FacebookService.GetUserInfo answers for the session's user.
namespace Facebook.Components
{
    public class UserInfo
    {
        public string UserId { get; set; }
    }
}
