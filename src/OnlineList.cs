/*
 * Serializable classes for the server's user and login JSON, plus a list panel of invitable
 * players. LoadList posts a page request, rebuilds one FBFriendItem row per distinct user and
 * sizes the holder. It then hands the row keys to OnlineMessageController and subscribes to status
 * updates, which toggle the invite buttons and refresh the scores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class User
{
	public int UserId;
	public string Id;
	public int Score;
	public int Win;
	public int Lose;
	public int Ruby;
	public int Lv;
	public string FBId;
	public string NickName;
	public bool IsOnline;
	public string City;
	public string Country;
	public string Avatar;
}

[Serializable]
public class LoginData
{
	public User usr;
	public User[] frequest;
	public bool haschall;
	public bool hasDailyGame;
	public string musicBg;
}

[Serializable]
public class UserLocation
{
	public string country_code = string.Empty;
	public string country_name = string.Empty;
	public string city = string.Empty;
}
public class OnlineList : MonoBehaviour
{
	private static OnlineList _instance;
	private Dictionary<string, FBFriendItem> items = new Dictionary<string, FBFriendItem>();
	public GameObject itemTemplate;

	public GameObject holder;
	public ScrollRect scrollView;

	/// <summary>
	/// Both the constructor and Start set the singleton, so Instance is available as soon as the
	/// component object exists, before Start runs.
	/// </summary>
	public OnlineList()
	{
		_instance = this;
	}

	public static OnlineList Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Start()
	{
		_instance = this;
	}

	public void LoadList()
	{
		// The coroutine is hosted by MenuOnline.Instance, so its lifetime follows that object
		// rather than this panel.
		MenuOnline.Instance.StartCoroutine(StartGetList());
	}

	IEnumerator StartGetList()
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("pageIndex", "0");
		WWW www = ClientUser.PostService("GetListInviteable", dic);
		yield return www;
		// Rows are rebuilt only on success, so a failed request leaves the previous list in place.
		if (www.error == null || www.error.Length == 0)
		{
			foreach (var key in items.Keys)
			{
				GameObject.Destroy(items[key].gameObject);
			}
			items.Clear();

			var onlineUser = JsonUtility.FromJson<UserData>(www.text);
			foreach (User usr in onlineUser.Users)
			{
				// Rows are keyed by the Facebook id when one is present, otherwise by the server
				// Id; a user whose key is already listed is skipped.
				string key = usr.Id;
				if (usr.FBId != null && usr.FBId.Length > 0)
				{
					key = usr.FBId;
				}
				if (!items.ContainsKey(key))
				{
					GameObject go = Instantiate(itemTemplate, holder.transform);
					go.SetActive(true);
					FBFriendItem item = go.GetComponent<FBFriendItem>();
					item.SetItem(usr);
					item.EnabledInvite(usr.IsOnline);
					item.SetScore(usr.Score, usr.Win, usr.Lose, usr.Ruby);
					items.Add(key, item);
				}
			}

			RectTransform rectTransform = (RectTransform)holder.transform;
			// The height counts every returned user at 120 units each, including skipped
			// duplicates.
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, onlineUser.Users.Length * 120);

			OnlineMessageController.Instance.OnUpdateFriendStatus = OnUpdateFriendList;
			OnlineMessageController.Instance.isAllowUpdate = true;
			OnlineMessageController.Instance.SetFriends(new List<string>(items.Keys), false);
		}
	}

	private void OnUpdateFriendList()
	{
		List<PlayerInfo> infos = OnlineMessageController.Instance.GetUserInfos();
		if (infos != null && infos.Count > 0)
		{
			foreach (PlayerInfo info in infos)
			{
				// Lookups use info.FBId, which matches only rows that were keyed by a Facebook id.
				if (items.ContainsKey(info.FBId))
				{
					if (info.IsOnline)
					{
						items[info.FBId].EnabledInvite(true);
						items[info.FBId].SetScore(info.Score, info.Win, info.Lose, info.Ruby);
					}
					else
					{
						// An offline player only has invite disabled; the scores keep their last
						// shown values.
						items[info.FBId].EnabledInvite(false);
					}
				}
			}
		}
	}
}
