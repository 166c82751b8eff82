/*
 * Holds a user's id, session key and secret together with a socket id, plus a fixed key string
 * used to store them as custom state.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	public class FacebookUserState
	{
        public const string CustomStateKey = "facebook-session-info";

        public string UserId;
        public string SessionKey;
        public string Secret;

        public long SocketId;

        public FacebookUserState(string userId, string sessionKey, string secret, long socketId)
        {
            this.UserId = userId;
            this.SessionKey = sessionKey;
            this.Secret = secret;

            this.SocketId = socketId;
        }
    }
}
