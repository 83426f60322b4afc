// Stand-in for the Facebook SDK's access token: who is signed in.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        internal string UserName { get; private set; }

        internal AccessToken (string userId, string userName)
        {
            UserId = userId;
            UserName = userName;
        }
    }
}
