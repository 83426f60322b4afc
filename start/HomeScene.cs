// The Home scene: MenuOnline with its login, mail, add-friend, status, invite, online and daily panels and the tabs
// [0 blank, 1 friends, 2 top players, 3 online players].
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Home scene's object tree in code, assigning each created object into the fields of
/// MenuOnline and its panels and wiring every button to a handler on those components.
/// </summary>
public static class HomeScene
{
    public static void Build ()
    {
        MenuOnline menu = Ui.Node ("Home", null, true, 720, 1280).AddComponent<MenuOnline> ();
        Transform home = menu.transform;

        LoginPanel login = Ui.Node ("loginPanel", home, false).AddComponent<LoginPanel> ();
        login.countryItem = KeptObjects.Prefab<Image> ("countryItem").gameObject;
        Ui.Fill (login);
        menu.loginPanel = login.gameObject;
        menu.inputName = login.inputName;
        // BuildLogin adds children to login.countryItem, so the item must be assigned before the
        // call.
        BuildLogin (login);

        menu.emailButton = Ui.Click (Ui.Node ("emailButton", home), menu.ShowEmailPanel).gameObject;
        MailPanel mail = Ui.Node ("emailPanel", home, false).AddComponent<MailPanel> ();
        menu.emailPanel = mail.gameObject;
        // The mail count label is placed on the email button, not inside the mail panel.
        mail.emailCountText = Ui.Text ("count", menu.emailButton.transform);
        mail.friendRequestItem = KeptObjects.Prefab<FriendRequestItem> ("friendRequestItem").gameObject;
        // The accept and deny buttons are added to the request item prefab itself, so every row
        // cloned from it carries them.
        FriendRequestItem request = mail.friendRequestItem.GetComponent<FriendRequestItem> ();
        Ui.Button ("OnAccept", request.buttons.transform, request.OnAccept);
        Ui.Button ("OnDeny", request.buttons.transform, request.OnDeny);
        ChallengeItem challenge = KeptObjects.Prefab<ChallengeItem> ("challengeItem");
        Ui.Button ("PlayClick", challenge.transform, challenge.PlayClick);
        mail.challengeItem = challenge.gameObject;
        Ui.Fill (mail);

        AddFriendPanel add = Ui.Make<AddFriendPanel> ("addFriendPanel", home, false);
        menu.addFriendPanel = add.gameObject;
        // The row template is kept inactive so that it never shows as a row itself; it receives a
        // Toggle and flag, city, name and avatar children.
        add.itemTemplate.SetActive (false);
        add.itemTemplate.AddComponent<Toggle> ();
        Ui.Make<Image> ("Flag", add.itemTemplate.transform);
        Ui.Text ("City", add.itemTemplate.transform);
        Ui.Text ("Name", add.itemTemplate.transform);
        Ui.Make<Image> ("Avatar", add.itemTemplate.transform);
        Ui.Text ("OnSearchClick", Ui.Click (add.searchButton, add.OnSearchClick).transform, "OnSearchClick");
        Ui.Button ("OnOK", add.buttons.transform, add.OnOK);
        Ui.Button ("OnCancel", add.buttons.transform, add.OnCancel);

        menu.statusPanel = Ui.Node ("statusPanel", home, false);
        // Button i calls SetStatus(i), so this order gives Available 0, Busy 1 and Offline 2, the
        // same numbers those names have in PlayerStatus.
        string[] statuses = { "Available", "Busy", "Offline" };
        for (int i = 0; i < statuses.Length; i++)
            Ui.Button<int> (statuses [i], menu.statusPanel.transform, menu.SetStatus, i);

        menu.invitePanel = Ui.Node ("invitePanel", home, false);
        Ui.Make<Image> ("Avatar", Ui.Make<Image> ("dialog", menu.invitePanel.transform).transform);
        menu.inviteMessage = Ui.Make<InputField> ("inviteMessage", menu.invitePanel.transform);
        Ui.Button ("OnInviteOK", menu.invitePanel.transform, menu.OnInviteOK);
        Ui.Button ("OnInviteCancel", menu.invitePanel.transform, menu.OnInviteCancel);

        menu.onlinePanel = Ui.Node ("onlinePanel", home, false);
        Transform online = menu.onlinePanel.transform;
        menu.onlineAvatar = Ui.Make<Image> ("onlineAvatar", online);
        menu.onlineName = Ui.Text ("onlineName", online);
        menu.onlineScore = Ui.Text ("onlineScore", online);
        menu.onlineWin = Ui.Text ("onlineWin", online);
        Ui.Button ("OnStartMatchClick", online, menu.OnStartMatchClick);
        Ui.Button ("OnCancelOnlineMode", online, menu.OnCancelOnlineMode);

        menu.dailyGameButton = Ui.Click (Ui.Node ("dailyGameButton", home), menu.OnDailyGameClick).gameObject;
        Ui.Make<Image> ("fill", menu.dailyGameButton.transform);
        menu.dailyGamePanel = Ui.Panel ("dailyGamePanel", home);
        // The code relies on the daily panel having a first child, which hosts the message and the
        // close button.
        GameObject daily = menu.dailyGamePanel.transform.GetChild (0).gameObject;
        menu.dailyMessage = Ui.Text ("dailyMessage", daily.transform);
        Ui.Button ("OnCloseDailyPanel", daily.transform, menu.OnCloseDailyPanel);

        menu.loading = Ui.Node ("loading", home, false);
        Ui.Text ("label", menu.loading.transform);
        Ui.Button ("cancel", menu.loading.transform, null);
        Ui.Make<FigetSpinner> ("FigetSpinner", menu.loading.transform);

        // Index i in tabPanels pairs with tabButtons[i] and with the call TabClick(i).
        menu.tabPanels = new GameObject[] {
            Ui.Node ("blank", home, false),
            Tab<FriendListFB> (home).gameObject,
            Tab<TopWorldList> (home).gameObject,
            Tab<OnlineList> (home).gameObject
        };
        // Tab 0 (blank) opens the friends as tab 1 does, so its button stays hidden; the others are labelled.
        string[] labels = { "", "Friends", "Top players", "Online players" };
        menu.tabButtons = new Button[menu.tabPanels.Length];
        for (int i = 0; i < menu.tabPanels.Length; i++) {
            // Each button is named "Tab" plus its index and calls TabClick with that index, for
            // example Tab2 calls TabClick(2), which opens the top-players list.
            menu.tabButtons [i] = Ui.Button<int> ("Tab" + i, home, menu.TabClick, i);
            menu.tabButtons [i].GetComponentInChildren<Text> ().text = labels [i];
        }
        menu.tabButtons [0].gameObject.SetActive (false);

        menu.OnlineButton = Ui.Button ("OnShowOnlineMode", home, menu.OnShowOnlineMode);
        // Each of these buttons is named after its handler's method name, so an object's name
        // always matches what tapping it runs.
        foreach (var action in new UnityEngine.Events.UnityAction[] { menu.ShowChangeStatus, menu.ShowAddFriend, menu.ShowDailyChallenge, menu.OnShareGameClick, menu.OnInviteFriendClick, menu.OnSettingClick })
            Ui.Button (action.Method.Name, home, action);
        Ui.Fill (menu);
        Ui.Make<FixIssues> ("FixIssues", home);
    }

    /// <summary>
    /// Places the login panel's country list and avatar item under their panels, gives the template
    /// items their children, and makes the country row and the avatar image clickable.
    /// </summary>
    static void BuildLogin (LoginPanel login)
    {
        // SetParent with worldPositionStays false keeps the local layout values instead of
        // preserving the world position.
        login.countryContent.transform.SetParent (login.countryPanel.transform, false);
        Ui.Make<Image> ("check", login.countryItem.transform);
        Ui.Text ("name", login.countryItem.transform);
        login.avatarItem.transform.SetParent (login.avatarPanel.transform, false);
        Ui.Add<Button> (login.avatarItem);
        Ui.Make<Image> ("image", login.avatarItem.transform);
        GameObject country = Ui.Click (Ui.Node ("country", login.transform), login.OnCountryClick).gameObject;
        login.countryText.transform.SetParent (country.transform, false);
        Ui.Make<Image> ("flag", country.transform);
        Ui.Click (login.avatar.gameObject, login.ShowAvatarPanel);
        Ui.Button ("OnLoginPanelOK", login.transform, login.OnLoginPanelOK);
    }

    /// <summary>A list tab whose row template has the parts FBFriendItem shows, its invite button included.</summary>
    static T Tab<T> (Transform home) where T : Component
    {
        // The tab object is named after its component type, for example FriendListFB or
        // OnlineList.
        T tab = Ui.Make<T> (typeof(T).Name, home, false);
        // Reflection reads a public instance field named itemTemplate, which each tab type must
        // declare; without it GetField returns null and the GetValue call throws.
        GameObject template = (GameObject)typeof(T).GetField ("itemTemplate").GetValue (tab);
        template.SetActive (false);
        FBFriendItem item = Ui.Add<FBFriendItem> (template);
        // The invite button gets a label reading OnInvite, and tapping it calls item.OnInvite on
        // the template's FBFriendItem.
        Ui.Text ("OnInvite", Ui.Click (item.button, item.OnInvite).transform, "OnInvite");
        return tab;
    }
}
