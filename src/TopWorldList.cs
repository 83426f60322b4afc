/*
 * Fetches a leaderboard page from the server function named in NetWorkFunction and builds one list
 * item per user from a template, keyed by FBId or else Id. After a successful load, it takes over
 * OnlineMessageController's friend-status callback and turns on its polling with no friend ids, so
 * later polls switch invite buttons and scores for users who are online.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class TopWorldList : MonoBehaviour
{
    public GameObject itemTemplate;
    public GameObject holder;
    public ScrollRect scrollView;
    public string NetWorkFunction = "GetListTopScore";
    
    private Dictionary<string, FBFriendItem> items = new Dictionary<string, FBFriendItem>();
    private static TopWorldList _instance;
    /// <summary>
    /// The constructor and Start both set _instance.
    /// </summary>
    public TopWorldList()
    {
        _instance = this;
    }

    public static TopWorldList Instance
    {
        get { return _instance; }
    }
    
    void Start ()
    {
        _instance = this;
    }
    
    public void LoadList()
    {
        // The coroutine runs on MenuOnline.Instance, so it depends on that object staying active.
        MenuOnline.Instance.StartCoroutine(StartGetList());
    }

    private IEnumerator StartGetList()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("pageIndex", "0");
        var w = ClientUser.PostService(NetWorkFunction, dic);
        yield return w;
        // On an error the existing list is kept unchanged.
        if (w.error == null || w.error.Length == 0)
        {
            foreach (var key in items.Keys)
            {
                Destroy(items[key].gameObject);
            }
            items.Clear();
            
            var data = JsonUtility.FromJson<UserData>(w.text);
            foreach (var item in data.Users)
            {
                var id = item.Id;
                // FBId is preferred as the key. For duplicate keys, only the first user gets an
                // item.
                if (item.FBId != null && item.FBId.Length > 0)
                {
                    id = item.FBId;
                }
                
                if (!items.ContainsKey(id))
                {
                    var obj = Instantiate(itemTemplate, holder.transform);
                    obj.SetActive(true);
                    var script = obj.GetComponent<FBFriendItem>();
                    script.SetItem(item);
                    script.EnabledInvite(false);
                    script.SetScore(item.Score, item.Win, item.Lose, item.Ruby);
                    items.Add(id, script);
                }
            }
            
            var content = holder.transform as RectTransform;
            // Height is 120 per user, counting duplicates that were skipped.
            content.sizeDelta = new Vector2(content.sizeDelta.x, data.Users.Length * 120);
            OnlineMessageController.Instance.OnUpdateFriendStatus = OnUpdateFriendList;
            OnlineMessageController.Instance.isAllowUpdate = true;
            // Passing null friends means CheckStatus sends no friendids.
            OnlineMessageController.Instance.SetFriends(null, false);
        }
    }

    private void OnUpdateFriendList()
    {
        var users = OnlineMessageController.Instance.GetUserInfos();

        if (users != null && users.Count > 0)
        {
            foreach (var user in users)
            {
                // Users are matched by FBId only, so items keyed by Id are never updated here.
                if (items.ContainsKey(user.FBId))
                {
                    if (user.IsOnline)
                    {
                        items[user.FBId].EnabledInvite(true);
                        items[user.FBId].SetScore(user.Score, user.Win, user.Lose, user.Ruby);
                    }
                    else
                    {
                        items[user.FBId].EnabledInvite(false);
                    }
                }
            }
        }
    }
}
