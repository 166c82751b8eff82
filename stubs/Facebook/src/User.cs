// Stand-in for the Facebook Developer Toolkit's User entity, as FacebookService.GetUserInfo answers it for the session's user.
namespace Facebook.Entity
{
    public class User
    {
        public string UserId { get; set; }
    }
}
