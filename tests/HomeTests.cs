// The Home scene: sign-up and later runs, Facebook with share and invite, status, the tabs, the mailbox, add friend,
// the loading spinner and the one-time progress repair.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Exercises the Home scene through its UI against the test game server. Other players are
/// simulated only through server posts under a device id equal to their name, which Other returns
/// the UserId for. Relaunch resets the engine and the signed-in user but keeps PlayerPrefs, which
/// models the next run on the same device. Most tests sign up first, arrange data on the server,
/// then relaunch or tap so that Home reads that data when it loads.
/// </summary>
public class HomeTests : GameTest
{
    // No bot joins while the spinner test waits in the matching panel.
    public HomeTests () : base (600)
    {
    }

    /// <summary>Another player, whose device id is its name, logs in; returns its UserId.</summary>
    int Other (string name, string country = "US", string city = "Austin")
    {
        // Logging in under that device id creates the player with the given country, city and
        // avatar 3, and the JSON reply is parsed only for its UserId.
        string login = Post ("Login", name, "nickname=" + name + "&country_code=" + country + "&city=" + city + "&avatar=3");
        return JsonUtility.FromJson<LoginData> (login).usr.UserId;
    }

    /// <summary>The next run on this device: the engine and the signed-in user go, the prefs stay.</summary>
    void Relaunch ()
    {
        Engine.Reset ();
        // Clearing the user makes the wait below see a login from this run and not the previous
        // run's user object.
        ClientUser.user = null;
        Open ("Home");
        // The wait ends once a user is set and the friends list shows, or fails after 30 seconds.
        RunUntil (() => ClientUser.user != null && Shows ("Home/FriendListFB"), 30, "the login");
    }

    static string SpriteOf (string path)
    {
        // This returns the name of the sprite on the object's Image component, which the tests use
        // to check icons and flags.
        return Find (path).GetComponent<Image> ().sprite.name;
    }

    [Fact]
    public void AFirstRunSignsUpWithNameAvatarAndCountryAndALaterRunLogsInWithoutThePanel ()
    {
        Open ("Home");
        RunUntil (() => Shows ("Home/loginPanel"), 30, "the login panel");
        // Before the country list has come, the country button does nothing.
        Tap ("Home/loginPanel/country");
        Assert.False (Shows ("Home/loginPanel/countryPanel"));
        // The country button's label fills in once the country list has arrived.
        RunUntil (() => TextOf ("Home/loginPanel/country") != string.Empty, 30, "the country list");
        // The list holds ten countries, with Viet Nam and Hanoi already filled in as the defaults.
        Assert.Equal (10, Find ("Home/loginPanel/countryPanel/countryContent").transform.childCount);
        Assert.Equal ("Viet Nam", TextOf ("Home/loginPanel/country"));
        Assert.Equal ("Hanoi", Find ("Home/loginPanel/cityInput").GetComponent<InputField> ().text);
        Tap ("Home/loginPanel/OnLoginPanelOK");
        // OK with an empty name is refused.
        Assert.Equal ("You have to input your name!", Toast ());
        Tap ("Home/loginPanel/avatar");
        Tap ("Home/loginPanel/avatarPanel/#3");
        Tap ("Home/loginPanel/country");
        Tap ("Home/loginPanel/countryPanel/countryContent/#2");
        // Country entry #2 is Canada.
        Assert.Equal ("Canada", TextOf ("Home/loginPanel/country"));
        Type ("Home/loginPanel/inputName", "Bob");
        Tap ("Home/loginPanel/OnLoginPanelOK");
        // A new account starts with 50 rubies.
        RunUntil (() => Shows ("Home/FriendListFB") && TextOf ("Home/rubyText") == "50", 30, "the login");
        User user = ClientUser.user;
        // Tapping avatar entry #3 stores avatar "2", the country becomes the code CA, and the city
        // keeps its default because it was never edited.
        Assert.Equal (("Bob", "CA", "Hanoi", "2"), (user.NickName, user.Country, user.City, user.Avatar));
        // The win text reads wins over games played, which gives "0/0" for a new player.
        Assert.Equal (("Bob", "0", "0/0"), (TextOf ("Home/myName"), TextOf ("Home/scoreText"), TextOf ("Home/winText")));
        Assert.Equal ("avatar2", SpriteOf ("Home/myAvatar"));
        Assert.Empty (Engine.Exceptions);
        Relaunch ();
        // The next run logs in on its own: the login panel stays hidden and the same UserId and
        // balance come back.
        Assert.False (Shows ("Home/loginPanel"));
        Assert.Equal ((user.UserId, "Bob", "50"), (ClientUser.user.UserId, TextOf ("Home/myName"), TextOf ("Home/rubyText")));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void SignedInWithFacebookSharingOnceADayAndInvitingEachGiveFiveRubies ()
    {
        // The value "1001:Ann" makes the game sign in through Facebook with id 1001 and that name,
        // as the assertions below read them back.
        Environment.SetEnvironmentVariable ("FACEBOOK_USER", "1001:Ann");
        // Starting from 50, each 5-ruby credit below can be traced as 55 and then 60.
        CurrencyController.SetBalance (50);
        Open ("Home");
        // A share tapped before the Facebook login ends is made once it ends, and only once.
        Tap ("Home/OnShareGameClick");
        RunUntil (() => ClientUser.user != null && TextOf ("Home/rubyText") == "55", 30, "the Facebook sign-in and the share");
        // The extra second gives a second share credit time to show, so a balance still at 55
        // proves the share was credited only once.
        Run (1);
        Assert.Equal (("Ann", "1001", "55"), (TextOf ("Home/myName"), ClientUser.user.FBId, TextOf ("Home/rubyText")));
        Assert.False (Shows ("Home/loginPanel"));
        // Share times are real time; MenuOnline's float sum can't tell a share a few milliseconds old from none.
        System.Threading.Thread.Sleep (20);
        Tap ("Home/OnShareGameClick");
        // A second share within the day is refused and credits nothing.
        Assert.Equal ("Please wait 24 hours for the next share", Toast ());
        Assert.Equal ("55", TextOf ("Home/rubyText"));
        Tap ("Home/OnInviteFriendClick");
        // The invite dialog shows the player's own avatar sprite.
        Assert.Equal (SpriteOf ("Home/myAvatar"), SpriteOf ("Home/invitePanel/dialog/Avatar"));
        Type ("Home/invitePanel/inviteMessage", "Play with me");
        Tap ("Home/invitePanel/OnInviteOK");
        Assert.Equal ("You've received 5 rubies", Toast ());
        // The invite's 5 rubies appear both in the stored balance and in the label.
        Assert.Equal ((60, "60"), (CurrencyController.GetBalance (), TextOf ("Home/rubyText")));
        Assert.False (Shows ("Home/invitePanel"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AFailedLoginStillOpensOnlineModeAndALoginWithAChallengeButNoRequestListCountsOneMail ()
    {
        SignUp ("Bob");
        // These stored score, win and loss counts are what the online panel shows when the login
        // fails.
        PlayerPrefs.SetInt ("SV_SCORE", 120);
        PlayerPrefs.SetInt ("SV_WIN", 2);
        PlayerPrefs.SetInt ("SV_LOSE", 1);
        // A service path the server does not have makes every call fail, including the login.
        ClientUser.serviceUrl = serverUrl + "/services/Missing";
        Engine.Reset ();
        ClientUser.user = null;
        Open ("Home");
        RunUntil (() => Shows ("Home/FriendListFB"), 30, "the failed login");
        Tap ("Home/OnShowOnlineMode");
        // The win text is wins over games played: 2 wins and 1 loss give "2/3".
        Assert.Equal (("Bob", "120", "2/3"), (TextOf ("Home/onlinePanel/onlineName"), TextOf ("Home/onlinePanel/onlineScore"), TextOf ("Home/onlinePanel/onlineWin")));
        // A service whose Login reports a challenge and no friend request list, and which fails every other call.
        var fake = new HttpListener ();
        string url = "http://127.0.0.1:" + FreePort ();
        fake.Prefixes.Add (url + "/");
        fake.Start ();
        // Each request gets the same body, with status 200 for /Login and 404 for everything else,
        // so only the login succeeds.
        Task.Run (async () => {
            while (true) {
                HttpListenerContext c = await fake.GetContextAsync ();
                c.Response.StatusCode = c.Request.Url.AbsolutePath == "/Login" ? 200 : 404;
                c.Response.Close (Encoding.UTF8.GetBytes ("{\"usr\":{\"NickName\":\"Bob\",\"Avatar\":\"2\"},\"haschall\":true}"), false);
            }
        });
        ClientUser.serviceUrl = url;
        Engine.Reset ();
        Open ("Home");
        RunUntil (() => Shows ("Home/FriendListFB"), 30, "the login");
        // The listener is closed once the login is done, which also ends the loop's waiting.
        fake.Close ();
        // The reported challenge counts as the single mail, since no request list came.
        Assert.Equal ("1", TextOf ("Home/emailButton"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AStatusShowsItsIconIsKeptForTheNextRunAndGoesWithThePoll ()
    {
        SignUp ("Bob");
        Other ("Zed");
        // listed checks whether the signed-up player appears in the other player's list of players
        // to invite.
        Func<bool> listed = () => Post ("GetListInviteable", "Zed").Contains ("\"Bob\"");
        Assert.True (listed ());
        // The buttons, the icons and the stored CURRENT_STATUS values 0, 1 and 2 all line up by
        // index.
        string[] buttons = { "Available", "Busy", "Offline" }, icons = { "avaiableStatus", "friendStatus", "invisibleStatus" };
        for (int i = 0; i < buttons.Length; i++) {
            Tap ("Home/ShowChangeStatus");
            Tap ("Home/statusPanel/" + buttons [i]);
            Assert.Equal ((icons [i], i), (SpriteOf ("Home/statusImage"), PlayerPrefs.GetInt ("CURRENT_STATUS")));
            Assert.False (Shows ("Home/statusPanel"));
        }
        // Five seconds let the status poll reach the server, and being Offline drops the player
        // from the list.
        Run (5);
        Assert.False (listed ());
        Relaunch ();
        // The stored status is restored on the next run, so its icon shows without a tap.
        Assert.Equal ("invisibleStatus", SpriteOf ("Home/statusImage"));
        Tap ("Home/ShowChangeStatus");
        Tap ("Home/statusPanel/Available");
        Run (5);
        // Going back to Available puts the player on the list again after the next poll.
        Assert.True (listed ());
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void TheTabsListFriendsTopAndOnlinePlayersWithInviteButtonsForThoseOnline ()
    {
        SignUp ("Bob");
        int zed = Other ("Zed");
        // The other player sends a request and the signed-up player approves it with its own
        // device id, so the two become friends.
        Post ("RequestFriends", "Zed", "friendsId=" + ClientUser.user.UserId);
        Post ("AnswerFriendRequest", ClientUser.GetDeviceId (), "frid=" + zed + "&isApproved=1");
        foreach (string tab in new[] { "FriendListFB", "OnlineList" }) {
            // Tab1 shows the friends list and Tab3 shows the online players.
            Tap ("Home/Tab" + (tab == "FriendListFB" ? 1 : 3));
            RunUntil (() => Shows ("Home/" + tab + "/holder/#0"), 10, tab);
            Run (0.1f);
            // The row's own Start hides the button; the next poll shows it for a player online.
            RunUntil (() => Shows ("Home/" + tab + "/holder/#0/button"), 10, "the invite button in " + tab);
            // The list holds a single row for the one friend who is online.
            Assert.Equal (1, Find ("Home/" + tab + "/holder").transform.childCount);
            Assert.Equal (("Zed", "0", "US.png"), (TextOf ("Home/" + tab + "/holder/#0/Name"), TextOf ("Home/" + tab + "/holder/#0/Score"), SpriteOf ("Home/" + tab + "/holder/#0/Country")));
        }
        Tap ("Home/Tab2");
        // The top list is read only after its first row's flag sprite has loaded.
        RunUntil (() => Shows ("Home/TopWorldList/holder/#0/Country") && Find ("Home/TopWorldList/holder/#0/Country").GetComponent<Image> ().sprite != null, 10, "the top players");
        Assert.Equal (("Mai Tran", "2250", "VN.png"), (TextOf ("Home/TopWorldList/holder/#0/Name"), TextOf ("Home/TopWorldList/holder/#0/Score"), SpriteOf ("Home/TopWorldList/holder/#0/Country")));
        // The first row of the top list has no invite button.
        Assert.False (Shows ("Home/TopWorldList/holder/#0/button"));
        RowWithInvite ("Home/TopWorldList", "Zed", 10);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void TheMailboxAnswersFriendRequestsAndItsChallengeEntryOpensTheDailyChallenge ()
    {
        SignUp ("Bob");
        foreach (string name in new[] { "Zed", "Kim" }) {
            Other (name);
            Post ("RequestFriends", name, "friendsId=" + ClientUser.user.UserId);
        }
        Relaunch ();
        // The badge counts both friend requests plus the challenge entry, for 3.
        Assert.Equal ("3", TextOf ("Home/emailButton"));
        Tap ("Home/emailButton");
        Transform content = Find ("Home/emailPanel/content").transform;
        Assert.Equal (("Zed", "Kim"), (TextOf ("Home/emailPanel/content/#0"), TextOf ("Home/emailPanel/content/#1")));
        Tap ("Home/emailPanel/content/#0/buttons/OnAccept");
        RunUntil (() => Toast () == "You and Zed are friend!", 10, "the accept");
        Run (0.1f);
        // Accepting removes the row and lowers the badge to 2.
        Assert.Equal ((2, "2"), (content.childCount, TextOf ("Home/emailButton")));
        Tap ("Home/emailPanel/content/#0/buttons/OnDeny");
        RunUntil (() => Toast () == "You have denied Kim!", 10, "the deny");
        Run (0.1f);
        // Denying removes the second request, leaving only the challenge entry.
        Assert.Equal ((1, "1"), (content.childCount, TextOf ("Home/emailButton")));
        Assert.Contains ("\"Bob\"", Post ("FriendScore", "Zed"));
        // Only the accepted request creates a friendship on the server.
        Assert.DoesNotContain ("\"Bob\"", Post ("FriendScore", "Kim"));
        Assert.Empty (Engine.Exceptions);
        // The entry left over is the challenge, and its PlayClick loads the challenge scene.
        Tap ("Home/emailPanel/content/#0/PlayClick");
        Run (0.1f);
        Assert.Equal ("DailyChallenge", Engine.SceneName);
    }

    [Fact]
    public void AFailedAnswerKeepsTheRowAndTheLastAnswerHidesTheMailboxAndItsBadge ()
    {
        SignUp ("Bob");
        // All five of today's tasks are done, so the mailbox has no challenge entry and the friend
        // request is its only mail.
        for (int id = 1; id <= 5; id++)
            Post ("SetChallenge", ClientUser.GetDeviceId (), "challid=" + id);
        Other ("Zed");
        Post ("RequestFriends", "Zed", "friendsId=" + ClientUser.user.UserId);
        Relaunch ();
        Assert.Equal ("1", TextOf ("Home/emailButton"));
        Tap ("Home/emailButton");
        string url = ClientUser.serviceUrl;
        // Pointing at a missing service path makes the answer fail.
        ClientUser.serviceUrl = serverUrl + "/services/Missing";
        Tap ("Home/emailPanel/content/#0/buttons/OnDeny");
        RunUntil (() => Toast () == "There is a problem. Please try later!", 10, "the failed answer");
        // After a failed answer the row and its buttons stay, so the same answer can be sent
        // again.
        Assert.True (Shows ("Home/emailPanel/content/#0/buttons"));
        ClientUser.serviceUrl = url;
        Tap ("Home/emailPanel/content/#0/buttons/OnDeny");
        // Answering the last mail closes the mailbox and hides its button, along with the badge.
        RunUntil (() => !Shows ("Home/emailPanel"), 10, "the mailbox to close");
        Assert.False (Shows ("Home/emailButton"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AddFriendSearchesByNameAndSendsRequestsToTheTickedUsers ()
    {
        SignUp ("Bob");
        Other ("Zed");
        Other ("Zoe", "GB", "Leeds");
        Tap ("Home/ShowAddFriend");
        Tap ("Home/addFriendPanel/searchButton");
        // Searching with empty text is refused.
        Assert.Equal ("You have to input search text!", Toast ());
        Type ("Home/addFriendPanel/searchText", "z");
        Tap ("Home/addFriendPanel/searchButton");
        RunUntil (() => Shows ("Home/addFriendPanel/searchButton"), 10, "the search");
        Transform content = Find ("Home/addFriendPanel/content").transform;
        // "z" matches both new players, and the second row is the one from GB and Leeds.
        Assert.Equal (2, content.childCount);
        Assert.Equal (("Zoe", "Leeds", "GB.png"), (TextOf ("Home/addFriendPanel/content/#1/Name"), TextOf ("Home/addFriendPanel/content/#1/City"), SpriteOf ("Home/addFriendPanel/content/#1/Flag")));
        Tap ("Home/addFriendPanel/buttons/OnOK");
        // OK with no row ticked is refused.
        Assert.Equal ("You need to select a friend.", Toast ());
        // The row is ticked by setting its Toggle directly.
        content.GetChild (1).GetComponent<Toggle> ().isOn = true;
        Tap ("Home/addFriendPanel/buttons/OnOK");
        RunUntil (() => !Shows ("Home/addFriendPanel"), 10, "the requests");
        Assert.Equal ("You have send friend requests successfully!", Toast ());
        // Only the ticked player's login reply carries the new request.
        Assert.Contains ("\"Bob\"", Post ("Login", "Zoe"));
        Assert.DoesNotContain ("\"Bob\"", Post ("Login", "Zed"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void TheMatchingPanelsSpinnerTurnsWhenDraggedAndSlowsToAStop ()
    {
        SignUp ("Bob");
        Tap ("Home/OnShowOnlineMode");
        Tap ("Home/onlinePanel/OnStartMatchClick");
        Run (0.1f);
        FigetSpinner spinner = Find ("Home/loading/FigetSpinner").GetComponent<FigetSpinner> ();
        Transform wheel = spinner.spinner.transform;
        Quaternion still = wheel.rotation;
        // A drag from (100, 0) to (0, 100) spins the wheel.
        Input.mousePosition = new Vector3 (100, 0);
        spinner.OnPointerDown ();
        Input.mousePosition = new Vector3 (0, 100);
        spinner.OnDrag ();
        spinner.OnPointerUp ();
        Run (1);
        // One second after release the wheel has turned.
        Assert.NotEqual (still, wheel.rotation);
        // A quarter turn a second, slowing by a degree a second: it stops after 90 seconds.
        Run (95);
        still = wheel.rotation;
        Run (1);
        // Once stopped, the wheel's rotation no longer changes.
        Assert.Equal (still, wheel.rotation);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void OpeningHomeDeletesTheLevelProgressOnceForProgressAtWorld0Subworld2Level9 ()
    {
        // The stored progress is set to subworld 2, level 9, and level_progress is given a value
        // to delete.
        PlayerPrefs.SetInt ("unlocked_sub_world", 2);
        PlayerPrefs.SetInt ("unlocked_level", 9);
        PlayerPrefs.SetString ("level_progress", "x");
        Open ("Home");
        // The first open deletes level_progress and stores 1 under issue_011_fixed.
        Assert.Equal ((false, 1), (PlayerPrefs.HasKey ("level_progress"), PlayerPrefs.GetInt ("issue_011_fixed")));
        PlayerPrefs.SetString ("level_progress", "x");
        Engine.Reset ();
        Open ("Home");
        // With that key already stored, the next open leaves level_progress alone.
        Assert.True (PlayerPrefs.HasKey ("level_progress"));
    }
}
