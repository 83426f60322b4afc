// Stand-in for the Facebook SDK: FACEBOOK_USER ("id:name") is the account that signs in; unset, a login is cancelled.
// Shares and app requests succeed, the friend list is empty and a picture is a blank texture.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init (Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete ();
        }

        // The login ends on a later frame, as the SDK's does after its dialog.
        public static void LogInWithReadPermissions (IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            Action end = null;
            end = () => {
                Engine.OnFrame -= end;
                string account = Environment.GetEnvironmentVariable ("FACEBOOK_USER");
                int colon = string.IsNullOrEmpty (account) ? -1 : account.IndexOf (':');
                if (colon > 0)
                    AccessToken.CurrentAccessToken = new AccessToken (account.Substring (0, colon), account.Substring (colon + 1));
                try {
                    callback (new Result { Cancelled = colon <= 0 });
                } catch (Exception e) {
                    Engine.Report (e);
                }
            };
            Engine.OnFrame += end;
        }

        /// <summary>
        /// The method argument is ignored and nothing is sent, where the SDK issues the query to
        /// the Graph API with that method.
        /// </summary>
        public static void API (string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result ();
            AccessToken me = AccessToken.CurrentAccessToken;
            if (me == null) {
                result.Error = "Not signed in";
            } else if (query.StartsWith ("me?")) {
                result.ResultDictionary = new Dictionary<string, object> { { "id", me.UserId }, { "name", me.UserName } };
            } else if (query.StartsWith ("me/friends")) {
                result.ResultDictionary = new Dictionary<string, object> { { "data", new List<object> () } };
            } else if (query.Contains ("/picture")) {
                result.Texture = new Texture2D (8, 8) { name = query.Substring (0, query.IndexOf ('/')) + ".png" };
            }
            callback (result);
        }

        /// <summary>
        /// Every argument is ignored and the callback runs at once with an empty result, where the
        /// SDK first shows its share dialog.
        /// </summary>
        public static void ShareLink (Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IResult> callback)
        {
            callback (new Result ());
        }

        public static void AppRequest (string message, string title, FacebookDelegate<IResult> callback)
        {
            callback (new Result ());
        }
    }
}
