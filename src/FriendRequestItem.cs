/*
 * One pending friend request in the mail panel, with accept and deny buttons. Either button hides
 * the buttons and posts the answer to AnswerFriendRequest. On success the request leaves
 * ClientUser.frequest and the row is removed through MailPanel.instance. On failure the buttons
 * come back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendRequestItem : MonoBehaviour {
    User user;
    public Text nameText;
    public Image avatar;
    public GameObject buttons;

    public void SetData(User user) {
        this.user = user;
        nameText.text = user.NickName;
        // Only users with a Facebook id get a downloaded avatar; others keep the template image.
        if (user.FBId.Length>0) {
            FacebookController.instance.GetImage(MenuOnline.Instance, avatar, user.FBId, false);
        }
    }

    public void OnAccept() {
        buttons.SetActive(false);
        StartCoroutine(SendStatus(true));
    }

    public void OnDeny() {
        buttons.SetActive(false);
        StartCoroutine(SendStatus(false));
    }

    IEnumerator SendStatus(bool isAccept) {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        // The server receives the requester's UserId and 1 for accept or 0 for deny.
        dic.Add("frid", user.UserId.ToString());
        dic.Add("isApproved", (isAccept ? 1 : 0).ToString());
        WWW www = ClientUser.PostService("AnswerFriendRequest", dic);
        yield return www;
        if (www.error==null || www.error.Length == 0) {
            ClientUser.frequest.Remove(user);
            if (isAccept) {
                Toast.instance.ShowMessage("You and " + user.NickName + " are friend!", 1.5f);
            } else {
                Toast.instance.ShowMessage("You have denied " + user.NickName + "!", 1.5f);
            }
            MailPanel.instance.RemoveItem(gameObject);
        } else {
            Toast.instance.ShowMessage("There is a problem. Please try later!", 1.5f);
            // Restoring the buttons lets the player answer again.
            buttons.SetActive(true);
        }
    }
}
