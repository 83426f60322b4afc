// Online matches: random matching (another player or a bot), the match itself and invitations. The other player is a
// console process of the start (Peer) or plain calls to the servers' stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays online matches between the local game and either a bot or a second game process, and
/// checks scores, rubies and server records. A Peer launches the game as its own dotnet process
/// with its own data folder and environment, drives it with console commands on standard input, and
/// reads each reply up to an end marker. MatchWithBob pairs a guest Peer with a local sign-up,
/// Letters and Play spell words by pan index for either side, and RunReal advances frames in real
/// time while waiting. Every Peer is kept in peers so that Dispose ends them all.
/// </summary>
public class OnlineTests : GameTest
{
    /// <summary>
    /// These are the object names of the invite dialog the sender fills in and of the dialog the
    /// invited player receives.
    /// </summary>
    const string Invite = "InviteRequestDialog(Clone)", Invited = "InvitePlayDialog(Clone)";
    readonly List<Peer> peers = new List<Peer> ();

    public OnlineTests () : base (3)
    {
    }

    public override void Dispose ()
    {
        // All peer processes are ended first, and then the base teardown runs.
        peers.ForEach (p => p.Dispose ());
        base.Dispose ();
    }

    [Fact]
    public void StartingAMatchTakesFiveRubiesAndCancellingLeavesTheQueue ()
    {
        SignUp ("Ann");
        // Four rubies are one short of the match's 5, so tapping start opens the shop.
        CurrencyController.SetBalance (4);
        Tap ("Home/OnShowOnlineMode");
        Tap ("Home/onlinePanel/OnStartMatchClick");
        Assert.True (Shows ("Shop(Clone)"));
        Tap ("Shop(Clone)/Close");
        CurrencyController.SetBalance (5);
        Tap ("Home/onlinePanel/OnStartMatchClick");
        Run (1.5f);
        // With 5 rubies the player waits in the matching queue.
        Assert.Equal ("Matching your game...", TextOf ("Home/loading"));
        Tap ("Home/loading/cancel");
        Run (2);
        Assert.False (Shows ("Home/loading"));
        // A player asking now is not paired with Ann: she has left the queue.
        Assert.Contains ("\"RoomType\":0", Post ("PlayOnline", "zoe"));
        Assert.Empty (Engine.Exceptions);
    }

    /// <summary>Bob, a guest in another process, and Ann here both start a match, and they meet.</summary>
    Peer MatchWithBob ()
    {
        Peer bob = Guest ("Bob");
        SignUp ("Ann");
        bob.Tap ("OnShowOnlineMode");
        bob.Tap ("Home/onlinePanel/OnStartMatchClick");
        StartMatch ();
        // Both players are in the queue, so the match starts without a bot; the wait runs in real
        // time because the other process keeps wall-clock time.
        RunReal (Playing, "the match");
        // The other side has to see the local player's name too before the match counts as joined.
        bob.Until ("show OnlineMode/otherPlayer/playerName", o => o.EndsWith ("\"Ann\""));
        return bob;
    }

    [Fact]
    public void TwoPlayersMeetPlayOneLevelReplayAndTheOneWhoLeavesPaysTheOther ()
    {
        Peer bob = MatchWithBob ();
        Assert.Equal ("Bob", TextOf ("OnlineMode/otherPlayer/playerName"));
        // Points are 10 per letter, so a 4-letter word gives "40".
        string word = Words [0], points = 10 * word.Length + "";
        Play (word, Tap);
        Assert.Equal (points, TextOf ("OnlineMode/myPlayer/scoreText"));
        // The other process must show the same score for its opponent.
        bob.Until ("show OnlineMode/otherPlayer/scoreText", o => o.EndsWith ('"' + points + '"'));
        // 125 seconds run the match past its end.
        Run (125);
        Assert.Equal ("Ann", TextOf ("OnlineMode/panelFinished/winnerName"));
        Assert.Equal ("Bob", TextOf ("OnlineMode/panelFinished/loserName"));
        bob.Until ("show OnlineMode/panelFinished/winnerName", o => o.EndsWith ("\"Ann\""));
        // Each player starts with 50 and pays 5 to play; the winner gets 10, reaching 55, and the
        // loser is left with 45.
        Assert.Equal (55, CurrencyController.GetBalance ());
        Assert.Equal ((int.Parse (points), 1, 55), (User ("Ann").Score, User ("Ann").Win, User ("Ann").Ruby));
        Assert.Equal ((45, 0, 1), (User ("Bob").Ruby, User ("Bob").Score, User ("Bob").Lose));

        Tap ("OnlineMode/panelFinished/Replay");
        bob.Tap ("OnlineMode/panelFinished/Replay");
        // Both replay, and the new round takes another 5, down to 50.
        RunReal (() => Playing () && CurrencyController.GetBalance () == 50, "the next round");
        Assert.Equal ("0", TextOf ("OnlineMode/myPlayer/scoreText"));
        bob.Quit ();
        RunReal (() => Shows ("OnlineMode/panelDisconnect"), "Bob leaving");
        Assert.Equal ("Bob", TextOf ("OnlineMode/panelDisconnect/leavePlayer"));
        // The player who leaves pays: the one who stays goes from 50 to 60.
        Assert.Equal (60, CurrencyController.GetBalance ());
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AWordTheOtherTookShowsAsExistingAndEqualScoresAreADrawTheMasterSubmitsForBoth ()
    {
        Peer bob = MatchWithBob ();
        // These are two level words of the same length, so both players can end on equal points.
        string[] pair = Words.GroupBy (w => w.Length).First (g => g.Count () > 1).ToArray ();
        int points = 10 * pair [0].Length;
        // The other player takes the first word before the local player tries it.
        Play (pair [0], bob.Tap);
        RunReal (() => Score ("otherPlayer") == points, "Bob's word");
        Play (pair [0], Tap);
        Assert.True (Shows ("OnlineMode/otherPlayer/existWord"));
        // A word the other player already took scores nothing.
        Assert.Equal (0, Score ("myPlayer"));
        Play (pair [1], Tap);
        Run (125);
        Assert.Equal ("DRAW", TextOf ("OnlineMode/panelFinished/loserTitleText"));
        // A draw shows "DRAW" and hides the winner's title, cup and ruby.
        Assert.False (Shows ("OnlineMode/panelFinished/winerTitle") || Shows ("OnlineMode/panelFinished/cupObject") || Shows ("OnlineMode/panelFinished/winnerRuby"));
        bob.Until ("show OnlineMode/panelFinished/loserTitleText", o => o.EndsWith ("\"DRAW\""));
        // A draw returns no stake, so the balance stays at 45.
        Assert.Equal (45, CurrencyController.GetBalance ());
        // The local side submits both players' scores; the wait lasts until the server holds them.
        RunReal (() => User ("Ann").Score + User ("Bob").Score >= 2 * points, "the submitted draw");
        Run (0.5f, true);
        // Both players are credited their points, but neither gets a win or a loss.
        Assert.Equal ((points, points, 0, 0), (User ("Ann").Score, User ("Bob").Score, User ("Ann").Win + User ("Ann").Lose, User ("Bob").Win + User ("Bob").Lose));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void APlayerAlonePlaysABotThatFindsWordsReplaysAndLaterLeaves ()
    {
        SignUp ("Ann");
        StartMatch ();
        RunReal (Playing, "the bot");
        // Playing the bot takes exactly one DataOnline call.
        Assert.Single (CallsTo ("DataOnline"));
        string bot = TextOf ("OnlineMode/otherPlayer/playerName");
        // The bot's player Id starts with "fk_".
        Assert.StartsWith ("fk_", Find ("OnlineMode/otherPlayer").GetComponent<Player> ().Id);
        Assert.Equal (45, CurrencyController.GetBalance ());
        RunUntil (() => Score ("otherPlayer") > 0, 30, "the bot's first word");
        // Ann finds the rest, and the last word ends the match; the seed has the bot want a replay.
        string[] rest = Words.Except (MultiplayerController.Instance.correctAnswerWords).ToArray ();
        foreach (string w in rest) {
            if (w == rest.Last ())
                UnityEngine.Random.InitState (1);
            Play (w, Tap);
        }
        Assert.Equal ("Ann", TextOf ("OnlineMode/panelFinished/winnerName"));
        Assert.Equal (bot, TextOf ("OnlineMode/panelFinished/loserName"));
        Assert.Equal (55, CurrencyController.GetBalance ());
        // The win's submit is on its way.
        Engine.WaitRequests ();
        Assert.Equal (1, User ("Ann").Win);
        Tap ("OnlineMode/panelFinished/Replay");
        // After Replay, the local side waits for the bot to accept.
        Assert.Equal ("Waiting for other accept...", TextOf ("OnlineMode/panelWait"));
        // The bot's replay starts a new round that takes 5 rubies, down to 50.
        RunUntil (() => Playing () && CurrencyController.GetBalance () == 50, 20, "the bot's replay");
        Run (125);
        Assert.True (Shows ("OnlineMode/panelFinished"));
        // Ann doesn't replay: the bot leaves, at once or after waiting for her.
        RunUntil (() => Shows ("OnlineMode/panelDisconnect"), 100, "the bot leaving");
        Assert.Equal (bot, TextOf ("OnlineMode/panelDisconnect/leavePlayer"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AnUnlistedWordCountsAndIsAddedWhenTheTranslatorKnowsItAndAWordTakenExists ()
    {
        SignUp ("Ann");
        StartMatch ();
        RunReal (Playing, "the bot");
        RunUntil (() => MultiplayerController.Instance.correctAnswerWords.Count > 0, 30, "the bot's first word");
        Play (MultiplayerController.Instance.correctAnswerWords [0], Tap);
        Assert.True (Shows ("OnlineMode/otherPlayer/existWord"));
        // This takes the first candidate that the pan's letters can spell and that is not among
        // the level's words.
        string known = new[] { "ATE", "AND", "SOD" }.First (w => Letters (w) != null && !Words.Contains (w));
        Play (known, Tap);
        // The unlisted word still scores 30 for its three letters.
        RunUntil (() => Score ("myPlayer") == 30, 5, "the known word");
        // The accepted word is reported to the server through AddWord with type=1.
        RunUntil (() => CallsTo ("AddWord").Any (c => c.Contains ("&word=" + known + "&type=1")), 5, "AddWord");
        // Three consonants in the order of the level's letters are played; the score staying at 30
        // shows they were not counted.
        Play (new string (GameState.onlineLevel.Word.Where (c => !"AEIOU".Contains (c)).Take (3).ToArray ()), Tap);
        Run (2);
        Assert.Equal (30, Score ("myPlayer"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AnInvitedPlayerWhoAcceptsMeetsTheInviterInOneRoom ()
    {
        // The peer signs in through Facebook as id 2002.
        Peer bob = Launch ("2002:Bob");
        bob.Until ("show Home", o => o.Contains (" FriendListFB"));
        SignIn ("1001:Ann");
        string row = OnlineRow ("Bob");
        Tap (row + "/button");
        // The dialog shows its buttons from its next frame on, once Photon is settled.
        Run (0.1f);
        Tap (Invite + "/OnBetClick");
        // The bet is set to 10 before the invite is sent.
        Tap (Invite + "/panelBet/Bet10");
        Type (Invite + "/msgText", "Play with me?");
        Tap (Invite + "/OnSend");
        // The local side goes into a room and waits for the invited player.
        RunReal (() => Shows ("OnlineMode/panelWait") && TextOf ("OnlineMode/panelWait") != "", "the room");
        Assert.Equal ("Waiting for other player...", TextOf ("OnlineMode/panelWait"));
        // The invited process's dialog shows the message and the bet.
        string dialog = bob.Until ("show " + Invited, o => o.Contains ("\"Play with me?\""));
        Assert.Contains ("betText \"10\"", dialog);
        bob.Tap (Invited + "/OnAccept");
        RunReal (Playing, "Bob joining");
        Assert.Equal ("Bob", TextOf ("OnlineMode/otherPlayer/playerName"));
        bob.Until ("show OnlineMode/otherPlayer/playerName", o => o.EndsWith ("\"Ann\""));
        // The stake of 10 is paid from 50, leaving 40.
        Assert.Equal (40, CurrencyController.GetBalance ());
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AnInviteNeedsTheRubiesAndAnOnlinePlayerKeepsItsBetAndMayBeRefused ()
    {
        // The invited player only logs in through server posts, with Facebook id 2002 as the
        // fourth argument, and never runs the game.
        Post ("Login", "bob", "nickname=Bob", "2002");
        SignIn ("1001:Ann");
        string row = OnlineRow ("Bob");
        Tap (row + "/button");
        Run (0.1f);
        Tap (Invite + "/OnBetClick");
        Tap (Invite + "/panelBet/Bet10");
        CurrencyController.SetBalance (8);
        Tap (Invite + "/OnSend");
        // A balance of 8 is below the bet of 10, so sending is refused.
        Assert.Equal ("Your ruby is not enought!", TextOf (Invite + "/validText"));
        Tap (Invite + "/OnCancel");
        CurrencyController.SetBalance (50);
        Run (0.1f);
        Tap (row + "/button");
        Run (0.1f);
        // The bet chosen before cancelling is still set when the dialog opens again.
        Assert.Equal ("10", TextOf (Invite + "/betText"));
        Post ("CheckStatus", "bob", "status=2", "2002");
        Tap (Invite + "/OnSend");
        RunUntil (() => Shows (Invite + "/validText"), 5, "the answer");
        // With its status set to 2 on the server, the invited player counts as having gone
        // offline.
        Assert.Equal ("This player has just offline.", TextOf (Invite + "/validText"));
        Post ("CheckStatus", "bob", "status=0", "2002");
        Tap (Invite + "/OnSend");
        RunUntil (() => Shows ("OnlineMode/panelWait"), 20, "the room");
        // Setting result=3 for the invited player makes the inviter see a refusal.
        Post ("SetRequestStatus", "bob", "result=3", "2002");
        RunUntil (() => Shows ("RequestStatusDialog(Clone)"), 20, "the refusal");
        Assert.Equal ("The player has refused your request!", TextOf ("RequestStatusDialog(Clone)/msgText"));
        Tap ("RequestStatusDialog(Clone)/CloseClick");
        Run (0.5f);
        // Closing the refusal returns to Home.
        Assert.Equal ("Home", Engine.SceneName);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AnInvitationShowsBetAndMessageNeedsMoreRubiesThanTheBetAndCanBeRejected ()
    {
        SignIn ("1001:Ann");
        Post ("Login", "bob", "nickname=Bob", "2002");
        // The invitation is sent to the local player's Facebook id with a bet of 10.
        Assert.Equal ("true", Post ("SendRequest", "bob", "toId=1001&msg=Rematch?&bet=10", "2002"));
        RunUntil (() => Shows (Invited), 10, "the invitation");
        Assert.Equal ("10", TextOf (Invited + "/betText"));
        Assert.Equal ("Rematch?", TextOf (Invited + "/msgText"));
        CurrencyController.SetBalance (10);
        Tap (Invited + "/OnAccept");
        // A balance equal to the bet is not enough to accept.
        Assert.Equal ("You need 10 ruby to accept!", Toast ());
        Tap (Invited + "/OnReject");
        RunUntil (() => !Shows (Invited), 5, "the dialog closing");
        // Rejecting records RequestResult 2 on the server.
        Assert.Contains ("\"RequestResult\":2", Post ("CheckStatus", "bob", "", "2002"));
        Assert.Equal ("Home", Engine.SceneName);
        Assert.Empty (Engine.Exceptions);
    }

    Peer Launch (string facebookUser)
    {
        // While waiting on the peer, tick runs this side for 0.1 seconds of real time, so both
        // games keep going.
        Peer p = new Peer (serverUrl, photonAddress, facebookUser, () => Run (0.1f, true));
        peers.Add (p);
        return p;
    }

    /// <summary>A second player who has signed up as a guest on Home.</summary>
    Peer Guest (string name)
    {
        Peer p = Launch (null);
        // Sign-up waits until the country text is filled in, because before that the login panel
        // is not ready.
        p.Until ("show Home", o => Regex.IsMatch (o, "countryText \"[^\"]"));
        p.Do ("type Home/loginPanel/inputName " + name);
        p.Tap ("Home/loginPanel/OnLoginPanelOK");
        p.Until ("show Home", o => o.Contains (" FriendListFB"));
        return p;
    }

    void SignIn (string facebookUser)
    {
        // The local game reads this variable at startup, so it must be set before Home opens.
        Environment.SetEnvironmentVariable ("FACEBOOK_USER", facebookUser);
        Open ("Home");
        RunUntil (() => ClientUser.user != null && Shows ("Home/FriendListFB"), 30, "the Facebook sign-in");
    }

    /// <summary>The online players tab's row of that player, once its invite button shows.</summary>
    string OnlineRow (string name)
    {
        Tap ("Home/Tab3");
        // The online list has to be filled, and the extra frame gives the rows time to run their
        // Start before the invite button is looked for.
        RunUntil (() => Find ("Home/OnlineList/holder").transform.childCount > 0, 20, "the online players");
        Run (0.1f);
        return RowWithInvite ("Home/OnlineList", name, 20);
    }

    static void StartMatch ()
    {
        Tap ("Home/OnShowOnlineMode");
        Tap ("Home/onlinePanel/OnStartMatchClick");
    }

    static bool Playing ()
    {
        // The match is playing only in the online scene, with neither the wait panel nor the
        // finished panel showing.
        return Engine.SceneName == "OnlineMode" && !Shows ("OnlineMode/panelWait") && !Shows ("OnlineMode/panelFinished");
    }

    static string[] Words
    {
        // The level's words are kept as one comma-separated string.
        get { return GameState.onlineLevel.Words.Split (','); }
    }

    static int Score (string player)
    {
        // The score label is parsed as an int.
        return int.Parse (TextOf ("OnlineMode/" + player + "/scoreText"));
    }

    /// <summary>The indexes of the pan's letters (the level's letters in order) that spell the word; null if they can't.</summary>
    static List<int> Letters (string word)
    {
        string letters = GameState.onlineLevel.Word;
        var used = new List<int> ();
        foreach (char c in word) {
            // The default -1 stands for "no tile left with this letter"; each tile index is used
            // at most once, so "SOD" needs two different matching tiles only if a letter repeats.
            int i = Enumerable.Range (0, letters.Length).FirstOrDefault (k => letters [k] == c && !used.Contains (k), -1);
            if (i < 0)
                return null;
            used.Add (i);
        }
        return used;
    }

    /// <summary>Taps the word's letters on the pan, then the pan (the release).</summary>
    static void Play (string word, Action<string> tap)
    {
        // A word the letters can't spell makes Letters return null, and iterating over it throws.
        foreach (int i in Letters (word))
            tap ("Pan/#" + i);
        tap ("Pan");
    }

    /// <summary>Runs frames in real time (the other player and the servers' clock go by it).</summary>
    void RunReal (Func<bool> condition, string what)
    {
        // The deadline is 20 seconds of wall-clock time, not game time.
        DateTime end = DateTime.Now.AddSeconds (20);
        while (!condition ()) {
            // On timeout, the failure message includes Host.Show's output.
            Assert.True (DateTime.Now < end, "timed out waiting for " + what + "\n" + Host.Show (null));
            Run (0.1f, true);
        }
    }

    void Run (float seconds, bool realTime)
    {
        Engine.Run (seconds, realTime);
    }

    /// <summary>The server's record of the player with that name (as this device asks for the top list).</summary>
    User User (string name)
    {
        // The record is read from the top-score list as this device and its Facebook id would ask
        // for it; First throws if the name is not listed.
        return JsonUtility.FromJson<UserData> (Post ("GetListTopScore", ClientUser.deviceid, "", ClientUser.fbid)).Users.First (u => u.NickName == name);
    }

}

/// <summary>Another player: a console process of the start on its own device (data folder), driven through its standard input.</summary>
public class Peer : IDisposable
{
    /// <summary>
    /// "show ~end" prints this line because no object is named ~end, so it marks where a command's
    /// output ends.
    /// </summary>
    const string End = "error: no object at ~end";
    /// <summary>
    /// Each peer gets a new folder in the temp directory, so its prefs and data are kept apart from
    /// other peers.
    /// </summary>
    readonly string dataPath = Path.Combine (Path.GetTempPath (), "wordgame-peer-" + Guid.NewGuid ().ToString ("N"));
    readonly Process process;
    readonly Action tick;

    public Peer (string server, string photon, string facebookUser, Action tick)
    {
        this.tick = tick;
        // The game's Start.dll from the test output folder is run with "Home" as its starting
        // scene.
        var info = new ProcessStartInfo ("dotnet", new[] { Path.Combine (AppContext.BaseDirectory, "Start.dll"), "Home" }) {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        info.Environment ["UNITY_DATA_PATH"] = dataPath;
        info.Environment ["WORDGAME_SERVER"] = server;
        info.Environment ["PHOTON_SERVER"] = photon;
        // The inherited FACEBOOK_USER is removed first, so a null argument starts a guest and not
        // the local test's Facebook user.
        info.Environment.Remove ("FACEBOOK_USER");
        if (facebookUser != null)
            info.Environment ["FACEBOOK_USER"] = facebookUser;
        process = Process.Start (info);
        // Standard error is read and thrown away, which keeps the process from blocking on a full
        // error pipe.
        process.ErrorDataReceived += (s, e) => {
        };
        process.BeginErrorReadLine ();
    }

    /// <summary>Runs a console command and returns what it printed.</summary>
    public string Do (string command)
    {
        process.StandardInput.WriteLine (command);
        process.StandardInput.WriteLine ("show ~end");
        var lines = new List<string> ();
        string line;
        // Lines are read until the end marker; a null line means the process has exited, which
        // fails the test.
        while ((line = process.StandardOutput.ReadLine ()) != End) {
            Assert.True (line != null, "the other player's process ended");
            lines.Add (line);
        }
        return string.Join ("\n", lines);
    }

    public void Tap (string path)
    {
        // The tap's entire output must be "ok".
        Assert.Equal ("ok", Do ("tap " + path));
    }

    /// <summary>Repeats the command until its output satisfies the condition, letting this process run meanwhile.</summary>
    public string Until (string command, Func<string, bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds (20);
        string output;
        // The command is sent again until its output passes the condition, with a 20-second
        // wall-clock limit; the last output is returned.
        while (!condition (output = Do (command))) {
            Assert.True (DateTime.Now < end, "the other player timed out on: " + command + "\n" + output);
            tick ();
        }
        return output;
    }

    public void Quit ()
    {
        process.StandardInput.WriteLine ("quit");
        // The wait for the process to exit lasts at most 5 seconds.
        process.WaitForExit (5000);
    }

    public void Dispose ()
    {
        // Kill(true) also ends any child processes.
        if (!process.HasExited)
            process.Kill (true);
        process.Dispose ();
        // An IOException while deleting the data folder leaves the folder behind instead of
        // failing teardown.
        try {
            Directory.Delete (dataPath, true);
        } catch (IOException) {
        }
    }
}
