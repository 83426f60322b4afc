/*
 * Builds the friend list. When logged in it gathers Facebook friend ids, then asks the FriendScore
 * service for those friends' records and creates one FBFriendItem row per returned user. After
 * loading it registers the friends with OnlineMessageController, whose status callback enables
 * invites and refreshes scores for online friends. Rows live in a dictionary keyed by Facebook id
 * or user id. OnDestroy clears the static Instance and the controller's friend tracking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FriendListFB : MonoBehaviour {
    /// <summary>
    /// Set in both the constructor and Start and cleared in OnDestroy, so Instance is null once the
    /// list is gone.
    /// </summary>
    private static FriendListFB _Instance;
    public GameObject invitePanel;
    public GameObject holder;
    public GameObject itemTemplate;
    public GameObject scrollView;

    public FriendListFB() {
        _Instance = this;
    }

    public static FriendListFB Instance {
        get {
            return _Instance;
        }
    }

    void Start() {
        _Instance = this;
        itemTemplate.SetActive(false);
        invitePanel.SetActive(false);
    }

    void OnDestroy() {
        _Instance = null;
        OnlineMessageController.Instance.SetFriends(null, false);
        OnlineMessageController.Instance.OnUpdateFriendStatus = null;
    }

    /// <summary>
    /// Rows keyed by Facebook id, or by user id for users without one; LoadFriendsScore rebuilds
    /// it.
    /// </summary>
    Dictionary<string, FBFriendItem> items = new Dictionary<string, FBFriendItem>();

    public List<string> GetListFriends() {
        return new List<string>(items.Keys);
    }

    public void EnablePlayer(string id, bool enabled) {
        if (items.ContainsKey(id)) {
            items[id].EnabledInvite(enabled);
        }
    }

    public System.Action onGetFriendCompleted;

    /// <summary>
    /// Called by FacebookController with the Facebook friends; a null result keeps the ids from the
    /// previous call.
    /// </summary>
    void OnCallBack(List<InvitableFriend> result) {
        if (gameObject == null)
            return;
        if (!gameObject.activeSelf)
            return;
        if (result != null) {
            if (gameObject == null)
                return;
            lsFbItems.Clear();
            foreach (InvitableFriend friend in result) {
                lsFbItems.Add(friend.id);
            }
        }
        // The coroutine runs on MenuOnline's instance, so its lifetime follows that object rather
        // than this list.
        MenuOnline.Instance.StartCoroutine(LoadFriendsScore(items));
    }

    public void LoadList() {
        // Without a Facebook login the request goes out with whatever ids lsFbItems already holds,
        // which is none on first use.
        if (Facebook.Unity.FB.IsLoggedIn) {
            FacebookController.instance.onGetFriendsComplete = OnCallBack;
            FacebookController.instance.GetFaceBookFriends();
        } else {
            MenuOnline.Instance.StartCoroutine(LoadFriendsScore(items));
        }
    }

    List<string> lsFbItems = new List<string>();

    IEnumerator LoadFriendsScore(Dictionary<string, FBFriendItem> items) {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        // Ids are sent comma-joined; for example, three friends a, b and c become "a,b,c".
        dic.Add("fbids", string.Join(",", lsFbItems.ToArray()));

        WWW w = ClientUser.PostService("FriendScore", dic);
        yield return w;
        List<string> lsFriends = new List<string>();
        // On error the existing rows are kept, but the friend registration below still runs, with
        // an empty list.
        if (w.error == null || w.error.Trim().Length == 0) {
            var users = JsonUtility.FromJson<UserData>(w.text);
            foreach (string key in items.Keys) {
                Destroy(items[key].gameObject);
            }
            items.Clear();

            foreach (User user in users.Users) {
                string key = string.Empty;
                if (user.FBId.Length > 0) {

                    key = user.FBId;
                } else {
                    key = user.Id;
                }
                GameObject go = Instantiate(itemTemplate, holder.transform);
                go.SetActive(true);
                FBFriendItem script = go.GetComponent<FBFriendItem>();
                script.SetItem(user);
                items.Add(key, script);
                lsFriends.Add(key);
                script.SetScore(user.Score, user.Win, user.Lose, user.Ruby);
            }

            var rectHolder = holder.transform as RectTransform;
            // Each row takes 120 units, so 5 users make the holder 600 high.
            rectHolder.sizeDelta = new Vector2(rectHolder.sizeDelta.x, users.Users.Length * 120);
            foreach (string key in items.Keys) {
                if (!lsFriends.Contains(key)) {
                    items[key].SetScore(0, 0, 0, 0);
                }
            }
        }
        // The invite prompt appears only when the server returned no friends and no Facebook ids
        // were gathered.
        invitePanel.SetActive(lsFriends.Count == 0 && lsFbItems.Count == 0);
        OnlineMessageController.Instance.OnUpdateFriendStatus = OnUpdateFriendList;
        OnlineMessageController.Instance.SetFriends(lsFriends, true);
        OnlineMessageController.Instance.isAllowUpdate = true;
    }

    void OnUpdateFriendList() {
        var infos = OnlineMessageController.Instance.GetUserInfos();
        if (infos != null && infos.Count > 0) {
            foreach (PlayerInfo info in infos) {
                // Entries are matched by info.FBId. Online friends get the invite button and fresh
                // scores; offline ones lose the invite button.
                if (items.ContainsKey(info.FBId)) {
                    if (info.IsOnline) {
                        items[info.FBId].EnabledInvite(true);
                        items[info.FBId].SetScore(info.Score, info.Win, info.Lose, info.Ruby);
                    } else {
                        items[info.FBId].EnabledInvite(false);
                    }
                }
            }
        }
    }
}

[System.Serializable]
public class UserData {
    public User[] Users;
}
