/*
 * Profile setup panel where the player enters a name, picks a built-in avatar, and chooses a
 * country and city. Start builds the avatar grid once. Each OnEnable picks an avatar and runs
 * GetCountry, which waits for ClientUser.Init and loads the country list from the server.
 * GetCountry then takes a default country from the stored user or an IP lookup and rebuilds the
 * list with that entry checked. Picking a country updates the label, flag and checkmark.
 * OnLoginPanelOK writes the name, avatar index and chosen location into ClientUser before invoking
 * OnOK.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoginPanel : MonoBehaviour {
    public GameObject countryContent;
    public GameObject countryItem;
    public GameObject countryPanel;

    public GameObject avatarItem;
    public GameObject avatarPanel;

    public Text countryText;
    public InputField cityInput;
    public InputField inputName;
    public Image avatar;
    /// <summary>
    /// Country names keyed by code, filled by GetCountry; null until the server answers.
    /// </summary>
    CountryJson countries;
    public Sprite checkSprite;
    /// <summary>
    /// Country rows in list order; each row's name is its country code.
    /// </summary>
    List<GameObject> lsItems = new List<GameObject>();
    /// <summary>
    /// Position of the checked country row in lsItems, or -1 while none is checked.
    /// </summary>
    int index = -1;
    public System.Action OnOK;
    /// <summary>
    /// Index into OnlineMessageController's avatar list; this is the value saved as the user's
    /// Avatar.
    /// </summary>
    int currentAvatar;

    void Start() {
        int count = 0;
        foreach(var sp in OnlineMessageController.Instance.avatars) {
            var go =Instantiate(avatarItem, avatarItem.transform.parent);
            go.transform.GetChild(0).GetComponent<Image>().sprite = sp;
            go.SetActive(true);
            // Copied into a loop-local so each button keeps its own index instead of the final
            // count.
            int avatarIndex = count;
            count++;
            go.GetComponent<Button>().onClick.AddListener(() => {
                avatar.sprite = OnlineMessageController.Instance.avatars[avatarIndex];
                avatarPanel.SetActive(false);
                currentAvatar = avatarIndex;
            });
        }
        avatarItem.SetActive(false);
    }

    void OnEnable() {
        avatarPanel.SetActive(false);
        countryPanel.SetActive(false);
        // Random.Range with ints excludes the upper bound, so this picks 0 to Count-1; a stored
        // avatar replaces the pick.
        currentAvatar = Random.Range(0, OnlineMessageController.Instance.avatars.Count);
        if (ClientUser.user!=null && ClientUser.user.Avatar != null && ClientUser.user.Avatar.Length > 0) {
            currentAvatar = int.Parse(ClientUser.user.Avatar);
            avatarPanel.SetActive(false);
        }
        avatar.sprite = OnlineMessageController.Instance.avatars[currentAvatar];
        StartCoroutine(GetCountry());
    }

    public void ShowAvatarPanel() {
        avatarPanel.SetActive(true);
    }

    public void OnLoginPanelOK() {
        if (inputName.text.Trim().Length == 0) {
            Toast.instance.ShowMessage("You have to input your name!", 1.5f);
            return;
        }
        
        // Location is written only when a country row is checked; otherwise ClientUser.location
        // keeps its previous value.
        if (index >= 0) {
            var go = lsItems[index];
            ClientUser.location = new UserLocation();
            ClientUser.location.country_code = go.name;
            ClientUser.location.country_name = countries.Countries[go.name];
            ClientUser.location.city = cityInput.text;
        }
        if (ClientUser.user == null) {
            ClientUser.user = new User();
        }
        ClientUser.user.NickName = inputName.text.Trim();
        ClientUser.user.Avatar = currentAvatar.ToString();
        // OnOK must be assigned before this button is used.
        OnOK.Invoke();
    }

    public void OnCountryClick() {
        if (countries != null && countries.Countries.Count>0)
            countryPanel.SetActive(true);
    }

    public void OnCountryItemClick(int index) {
        var go = lsItems[index];
        countryText.text = countries.Countries[go.name];
        StartCoroutine(GetCountryImage(go.name));
        // Hides the checkmark on the previously chosen row before showing it on the new one.
        if (this.index >= 0) {
            lsItems[this.index].transform.GetChild(0).gameObject.SetActive(false);
        }
        lsItems[index].transform.GetChild(0).GetComponent<Image>().sprite = checkSprite;
        lsItems[index].transform.GetChild(0).gameObject.SetActive(true);
        this.index = index;
        countryPanel.SetActive(false);
    }

    IEnumerator GetCountryImage(string code) {
        WWW www = new WWW(ClientUser.GetContentUrl("png100/" + code + ".png"));
        yield return www;
        if (www.error == null || www.error.Length == 0) {
            // The flag goes into the second child of the country label's parent.
            countryText.transform.parent.GetChild(1).GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        } else {
            countryText.transform.parent.GetChild(1).GetComponent<Image>().sprite =null;
        }
    }

    IEnumerator GetCountry() {
        // ClientUser.Init is awaited before any service call.
        yield return ClientUser.Init();
        WWW www = ClientUser.PostService("Country", null);
        yield return www;
        if (www.error == null || www.error.Length == 0) {
            // The reply is a flat JSON object parsed by hand: braces stripped, line breaks
            // removed, split on commas, then each entry split at its first colon and unquoted. So
            // {"AA":"Name A","BB":"Name B"} yields AA to Name A and BB to Name B, and a comma
            // inside a name would split that entry.
            string st = www.text.Trim().TrimEnd('}').TrimStart('{');
            countries = new CountryJson();
            countries.Countries = new Dictionary<string, string>();
            string[] arr = st.Replace("\r","").Replace("\n","").Split(',');
            foreach (string entry in arr) {
                int colon = entry.IndexOf(":");
                if (colon > 0) {
                    string key = entry.Substring(0, colon);
                    string val = entry.Substring(colon + 1);
                    // Dictionary.Add throws if the reply repeats a code.
                    countries.Countries.Add(key.Trim().TrimEnd('"').TrimStart('"'), val.Trim().TrimEnd('"').TrimStart('"'));
                }
            }
            string countryCode = string.Empty;
            // Without a stored country, the IP location service supplies the default country and
            // city; otherwise the stored user's values are used.
            if (ClientUser.user==null || ClientUser.user.Country == string.Empty) {
            	www = new WWW(ClientUser.serviceIp2Location);
            	yield return www;
            	if (www.error == null || www.error.Length == 0) {
                	ClientUser.location = JsonUtility.FromJson<UserLocation>(www.text);
                	countryCode = ClientUser.location.country_code;
                	cityInput.text = ClientUser.location.city;
                	yield return GetCountryImage(countryCode);
            	}
            } else if (ClientUser.user != null) {
                countryCode = ClientUser.user.Country;
                cityInput.text = ClientUser.user.City;
                yield return GetCountryImage(countryCode);
            }
            foreach (GameObject go in lsItems) {
                Destroy(go);
            }
            lsItems.Clear();
            
            int count = 0;
            foreach (string key in countries.Countries.Keys) {
                GameObject go = Instantiate(countryItem, countryContent.transform);
                go.GetComponentInChildren<Text>().text = countries.Countries[key];
                go.name = key;
                go.SetActive(true);
                
                // Codes are compared trimmed and case-insensitively; the matching row is checked
                // and its name shown on the label.
                if (key.Trim().ToLower() == countryCode.Trim().ToLower()) {
                    index = lsItems.Count;
                    go.transform.GetChild(0).GetComponent<Image>().sprite = checkSprite;
                    countryText.text = countries.Countries[key];
                } else {
                    go.transform.GetChild(0).GetComponent<Image>().gameObject.SetActive(false);
                }

                int itemIndex = count;
                go.AddComponent<Button>().onClick.AddListener(() => {
                    OnCountryItemClick(itemIndex);
                });
                lsItems.Add(go);
                count++;
            }
            RectTransform rect = countryContent.transform as RectTransform;
            // Each row takes 60 units, so 200 countries make the content 12000 high.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, countries.Countries.Count * 60);
        }
    }

    void Update() {

    }
}

[System.Serializable]
public class CountryJson {
    public Dictionary<string, string> Countries;
}
