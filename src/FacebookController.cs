/*
 * Wraps asynchronous Facebook SDK calls and reports their results through events and a callback
 * field, caching the signed-in user's id and name in static fields. InitFacebook must complete
 * before the other calls. LoginFacebook stores the id and raises the login event, then fetches the
 * name in a second request and raises the update event. The picture, share and app-request calls
 * react only on success, while the friend-list callback always fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

/// <summary>
/// The game's side of the Facebook SDK: sign-in, the player's name, pictures, share, invitations and friends.
/// </summary>
public class FacebookController : MonoBehaviour
{
	public static FacebookController instance;
	public static string fbUserId = string.Empty;
	public static string fbUserName = string.Empty;

	public event Action onFacebookInitComplete;
	public event Action onFacebookLoginFailed;
	public event Action onFacebookLoginComplete;
	public event Action onFacebookLoginUpdateComplete;
	public event Action onShareLinkComplete;
	public event Action onAppRequestComplete;
	/// <summary>
	/// A plain delegate field, not an event, so any caller can replace it or invoke it; it receives
	/// null when the friends request fails.
	/// </summary>
	public Action<List<InvitableFriend>> onGetFriendsComplete;

	void Awake ()
	{
		instance = this;
	}

	public void InitFacebook ()
	{
		FB.Init (() => {
			if (onFacebookInitComplete != null) onFacebookInitComplete ();
		});
	}

	public void LoginFacebook ()
	{
		FB.LogInWithReadPermissions (new List<string> { "public_profile", "user_friends" }, result => {
			if (!FB.IsLoggedIn) {
				if (onFacebookLoginFailed != null) onFacebookLoginFailed ();
				return;
			}
			fbUserId = AccessToken.CurrentAccessToken.UserId;
			if (onFacebookLoginComplete != null) onFacebookLoginComplete ();
			// The name arrives in a later request than the id, so listeners of
			// onFacebookLoginComplete still see the earlier fbUserName.
			FB.API ("me?fields=id,name", HttpMethod.GET, me => {
				if (me.Error == null) {
					fbUserName = me.ResultDictionary ["name"].ToString ();
					if (onFacebookLoginUpdateComplete != null) onFacebookLoginUpdateComplete ();
				}
			});
		});
	}

	public void GetImage (MonoBehaviour c, Image img, string id, bool isLarge = false)
	{
		FB.API (id + "/picture?type=" + (isLarge ? "large" : "small"), HttpMethod.GET, result => {
			// The Image is checked when the response arrives, because it may have been destroyed
			// while the request was pending; the sprite covers the whole texture and is pivoted at
			// its centre.
			if (result.Error == null && result.Texture != null && img != null) {
				img.sprite = Sprite.Create (result.Texture, new Rect (0, 0, result.Texture.width, result.Texture.height), new Vector2 (0.5f, 0.5f));
			}
		});
	}

	public void GetMyImage (MonoBehaviour c, Image img)
	{
		GetImage (c, img, fbUserId, true);
	}

	public void ShareLink ()
	{
		FB.ShareLink (null, string.Empty, string.Empty, null, result => {
			if (result.Error == null && !result.Cancelled && onShareLinkComplete != null) onShareLinkComplete ();
		});
	}

	public void InviteFriendAppRequest (string message)
	{
		FB.AppRequest (message, string.Empty, result => {
			if (result.Error == null && !result.Cancelled && onAppRequestComplete != null) onAppRequestComplete ();
		});
	}

	public void GetFaceBookFriends ()
	{
		FB.API ("me/friends", HttpMethod.GET, result => {
			List<InvitableFriend> friends = null;
			if (result.Error == null) {
				friends = new List<InvitableFriend> ();
				// Each entry under data is read as a dictionary and only its id is kept, so an
				// InvitableFriend carries no name.
				foreach (object o in (IEnumerable<object>)result.ResultDictionary ["data"]) {
					friends.Add (new InvitableFriend { id = ((IDictionary<string, object>)o) ["id"].ToString () });
				}
			}
			if (onGetFriendsComplete != null) onGetFriendsComplete (friends);
		});
	}
}
