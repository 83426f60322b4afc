using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendRequestItem : MonoBehaviour {
    User o;
    public Text nameText;
    public Image avatar;
    public GameObject buttons;

    public void SetData(User o) {
        this.o = o;
        nameText.text = o.NickName;
        if (o.FBId.Length>0) {
            FacebookController.instance.GetImage(MenuOnline.Instance, avatar, o.FBId, false);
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

    /// <summary>
    /// Answers the request; on success the request leaves ClientUser.frequest and the mail list, on
    /// failure the buttons come back for a retry.
    /// </summary>
    IEnumerator SendStatus(bool isAccept) {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("frid", o.UserId.ToString());
        dic.Add("isApproved", (isAccept ? 1 : 0).ToString());
        WWW ww = ClientUser.PosService("AnswerFriendRequest", dic);
        yield return ww;
        if (ww.error==null || ww.error.Length == 0) {
            ClientUser.frequest.Remove(o);
            if (isAccept) {
                Toast.instance.ShowMessage("You and " + o.NickName + " are friend!", 1.5f);
            } else {
                Toast.instance.ShowMessage("You have denied " + o.NickName + "!", 1.5f);
            }
            MailPanel.instance.RemoveItem(gameObject);
        } else {
            Toast.instance.ShowMessage("There is a problem. Please try later!", 1.5f);
            buttons.SetActive(true);
        }
    }
}
