// Stand-in for the Facebook Developer Toolkit's FacebookService (no sign-in service here): the user is never signed in.
using System;

namespace Facebook.Components
{
    public class FacebookService
    {
        public string ApplicationKey { get; set; }
        public bool IsDesktopApplication { get; set; }
        public string Secret { get; set; }
        public string SessionKey { get; set; }
        public string UserId { get; set; }

        public UserInfo GetUserInfo()
        {
            throw new InvalidOperationException("The user is not signed in to Facebook.");
        }
    }
}
