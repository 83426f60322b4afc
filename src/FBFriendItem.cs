/*
 * One row of a friend list that shows avatar, name, country flag, score and win record, and opens
 * an invite dialog for the stored id. SetItem picks the avatar source and loads the flag.
 * Downloaded flags go into a static map shared by every row. The invite button starts hidden and
 * is switched by EnabledInvite from the owning list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FBFriendItem : MonoBehaviour {
    public Image Avatar;
    public Image Country;
    public Text Name;
    public Text Score;
    public Text Win;
    public Text Ruby;
    public GameObject button;
    /// <summary>
    /// Id passed to the invite dialog: the Facebook id when known, otherwise the user id.
    /// </summary>
    private string fbId;
    
    void Start() {
        button.SetActive(false);
    }

    public void OnInvite() {
        DialogController.instance.ShowInviteRequestDialog(fbId, Name.text, Avatar.sprite, DialogShow.REPLACE_CURRENT);
    }

    public void EnabledInvite(bool enable) {
        if (button!=null)
            button.SetActive(enable);
    }

    public void OnDestroy() {
        // Stops coroutines started on this row, such as a pending flag download.
        StopAllCoroutines();
    }

    public void SetItem(FBUser user) {
        FacebookController.instance.GetImage(MenuOnline.Instance, Avatar, user.id, false);
        Name.text = user.name;
        fbId = user.id;
    }

    /// <summary>
    /// Sprites keyed by lower-case country code and shared by all rows, so later rows reuse a flag
    /// that is already downloaded.
    /// </summary>
    static Dictionary<string, Sprite> Flags = new Dictionary<string, Sprite>();

    IEnumerator GetCountryImage(string code) {
        WWW w = new WWW(ClientUser.GetContentUrl("png30/" + code + ".png"));
        yield return w;
        if (w.error == null || w.error.Length == 0) {
            if (Country != null) {
                Country.color = Color.white;
                var flag= Sprite.Create(w.texture, new Rect(0, 0, w.texture.width, w.texture.height), new Vector2(0.5f, 0.5f));
                // The flag is cached only when the row still has a Country image.
                Flags[code.ToLower()] = flag;
                Country.sprite = flag;
            }
        }
    }

    public void SetItem(User user) {
        // Avatar sources are tried in order: the Facebook picture; then, for ids starting with
        // fk_, a picture fetched by UserId; then the Avatar string parsed as an index into the
        // built-in avatars.
        if (user.FBId != null && user.FBId.Length > 0) {
            FacebookController.instance.GetImage(this, Avatar, user.FBId, false);
        } else {
            if (user.Id.IndexOf("fk_") == 0) {
                OnlineMessageController.Instance.GetImage(this, Avatar, user.UserId, false);
            } else if (user.Avatar != null && user.Avatar.Length > 0) {
                int index = int.Parse(user.Avatar);
                Avatar.sprite = OnlineMessageController.Instance.avatars[index];
            }
        }
        Name.text = user.NickName;
        
        if (!Flags.ContainsKey(user.Country.ToLower()))
            StartCoroutine(GetCountryImage(user.Country));
        else {
            Country.color = Color.white;
            Country.sprite = Flags[user.Country.ToLower()];
        }
        fbId = user.FBId != null && user.FBId.Length > 0 ? user.FBId : user.Id;
    }

    public void SetScore(int score, int win, int lose, int ruby) {
        if (Score != null) {
            Score.text = score.ToString();
        }
        if (Win != null) {
            // Shows wins over total games; for example, 3 wins and 2 losses gives 3/5 with a green
            // slash.
            Win.text = win.ToString() + "<color=#00aa44>/</color>" + (win + lose).ToString();
        }
        if (Ruby != null) {
            Ruby.text = ruby.ToString();
        }
        
    }
 }
