/*
 * Mail panel listing one row per pending friend request, plus a challenge row when one exists.
 * OnEnable rebuilds the rows and publishes the static instance that the rows use to remove
 * themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MailPanel : MonoBehaviour {
    public GameObject friendRequestItem;
    public GameObject challengeItem;
    public static MailPanel instance;
    public RectTransform content;
    public Text emailCountText;

    List<GameObject> ls = new List<GameObject>();
    
    void OnEnable() {
        instance = this;
        foreach (GameObject go in ls) {
            Destroy(go);
        }
        ls.Clear();
        for (int i = 0; i < ClientUser.frequest.Count; i++) {
            GameObject go = Instantiate(friendRequestItem, content);
            FriendRequestItem requestItem = go.GetComponent<FriendRequestItem>();
            requestItem.SetData(ClientUser.frequest[i]);
            ls.Add(go);
        }
        if (ClientUser.hasChallenge) {
            GameObject go = Instantiate(challengeItem, content);
            ls.Add(go);
        }
    }

    public void RemoveItem(GameObject g) {
        ls.Remove(g);
        // The count covers every remaining row, including the challenge row.
        emailCountText.text = ls.Count.ToString();
        Destroy(g);
        // When the last row goes, the panel and the badge holding the count are hidden.
        if (ls.Count == 0) {
            gameObject.SetActive(false);
            emailCountText.transform.parent.gameObject.SetActive(false);
        }
    }
}
