/*
 * Lets the player search for other users by text, pick some from the result rows and send them
 * friend requests. OnSearchClick starts SendSearch, which posts the text and builds one toggle row
 * per user id not already listed. It waits for each row's flag download before building the next
 * row. OnOK collects the ids of rows whose Toggle is on and passes them to SendFriendRequest,
 * which closes the panel on success. OnEnable clears the box and destroys all rows, so each
 * opening starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AddFriendPanel : MonoBehaviour {
    public GameObject itemTemplate;

    public RectTransform content;

	public InputField searchText;

    public GameObject searchButton;

    public GameObject buttons;

    public Text instructionText;

    /// <summary>
    /// Rows are keyed by user id as text, so a user never gets two rows across repeated searches.
    /// </summary>
    private Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();

    private void OnEnable()
    {
		searchText.text = string.Empty;
		instructionText.gameObject.SetActive(false);
		searchButton.SetActive(true);
		buttons.SetActive(true);
		foreach (GameObject g in items.Values)
		{
			Destroy(g);
		}
		items.Clear();
    }
	public void OnOK()
    {
		List<string> ls = new List<string>();
        foreach (string key in items.Keys)
        {
			Toggle v = items[key].GetComponent<Toggle>();
            if (v.isOn)
            {
				ls.Add(key);
            }
        }
        if (ls.Count > 0)
        {
			// Both controls are hidden while the request is out, so the same selection can't be
			// sent twice at once.
			searchButton.SetActive(false);
			buttons.SetActive(false);
			StartCoroutine(SendFriendRequest(ls));
        }
        else
        {
			Toast.instance.ShowMessage("You need to select a friend.");
        }
	}

	IEnumerator SendFriendRequest(List<string> ls)
    {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		// The ids go as one comma-joined value; for example, rows 12 and 40 give "12,40".
		dic.Add("friendsId", string.Join(",", ls.ToArray()));
		WWW w = ClientUser.PostService("RequestFriends", dic);
		yield return w;
        if (w.error == null || w.error.Length == 0)
        {
			Toast.instance.ShowMessage("You have send friend requests successfully!");
			gameObject.SetActive(false);
        }
        else
        {
			Toast.instance.ShowMessage("There is a problem! Please try later.");
        }
	}

	public void OnCancel()
    {
		gameObject.SetActive(false);
    }

	public void OnSearchClick()
    {
        if (searchText.text.Trim().Length == 0)
        {
			Toast.instance.ShowMessage("You have to input search text!");
			return;
		}
		// The button stays hidden until SendSearch ends, which shows it again whatever the
		// outcome.
		searchButton.SetActive(false);
		StartCoroutine(SendSearch());
    }

	IEnumerator GetCountryImage(Image img, string code)
    {
		// The flag is fetched from the content server by country code, as png100/<code>.png; a
		// failed download hides the image instead of leaving it empty.
		WWW w = new WWW(ClientUser.GetContentUrl("png100/" + code + ".png"));
		yield return w;

		if (w.error == null || w.error.Length == 0)
		{
			img.sprite = Sprite.Create(w.texture, new Rect(0, 0, w.texture.width, w.texture.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
			img.gameObject.SetActive(false);
        }
    }
	IEnumerator SendSearch()
    {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("text", searchText.text);
		WWW www = ClientUser.PostService("AddFriendList", dic);
		yield return www;

		if (www.error == null || www.error.Length == 0)
		{
			UserData users = JsonUtility.FromJson<UserData>(www.text);
			if(users != null)
            {
                foreach (User u in users.Users)
                {
					string key = u.UserId.ToString();
                    if (!items.ContainsKey(key))
                    {
						GameObject g = Instantiate(itemTemplate, content);
						if(u.Country != null && u.Country.Trim().Length > 0)
                        {
							// Waiting here loads flags one row at a time, so rows fill in order.
							yield return GetCountryImage(g.transform.Find("Flag").gameObject.GetComponent<Image>(), u.Country);
						}
						else
						{
							g.transform.Find("Flag").gameObject.SetActive(false);
						}
						g.transform.Find("City").GetComponent<Text>().text = u.City;
						g.transform.Find("Name").GetComponent<Text>().text = u.NickName;
						if(u.FBId != null && u.FBId.Trim().Length > 0)
                        {
							// The avatar request is handed off and not waited on.
							FacebookController.instance.GetImage(this, g.transform.Find("Avatar").GetComponent<Image>(), u.FBId);
						}
						items.Add(key, g);
						g.SetActive(true);
					}
                }
				// The height counts every row, those kept from earlier searches too.
				content.sizeDelta = new Vector2(content.sizeDelta.x, items.Count * 100);
				// The instruction shows only if this response had users, even when rows from
				// earlier searches remain.
				instructionText.gameObject.SetActive(users.Users.Length > 0);
			}
        }
		searchButton.SetActive(true);
	}
}
