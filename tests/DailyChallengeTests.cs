// The daily challenge: its five tasks reached from Home's mailbox, and the calendar dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WordGameServer;
using Xunit;

/// <summary>
/// Drives the daily challenge scene through its UI and checks what it shows against the game
/// server's records. Play signs a player up, marks a number of today's tasks as done on the server
/// with Finish, and then opens the challenge from the mailbox, waiting until the task counter names
/// the first unfinished task. Word spells a word by tapping the pan's letter tiles and releasing,
/// while Rows and Stars read back the task's word list and the calendar's stars. Because Finish has
/// to post before the scene loads, each test sets up the server first and only then opens the
/// challenge or the calendar.
/// </summary>
public class DailyChallengeTests : GameTest
{
    /// <summary>
    /// Both prefixes end in a slash so a child name can be appended directly; the calendar test
    /// trims the slash off Cal when it checks the dialog object itself.
    /// </summary>
    const string Dc = "DailyChallenge/", Cal = "DailyChallengeDialog(Clone)/";

    /// <summary>Signs up, finishes the first tasks of today on the server, then opens the challenge from the mailbox.</summary>
    void Play (int finished = 0)
    {
        SignUp ("Ann");
        // The tasks are finished on the server before the mailbox is opened, so the scene loads
        // with them already done and starts at task finished + 1.
        Finish (DateTime.Now, finished);
        Tap ("emailButton");
        Tap ("emailPanel/content/challengeItem(Clone)/PlayClick");
        // Evaluated left to right, the int addition comes before the string join: with finished =
        // 2 this gives 3 and then "3/5".
        string task = finished + 1 + "/5";
        // The counter has to be showing and also read the expected task before play starts; after
        // 10 seconds the wait fails with a message such as "task 3/5".
        RunUntil (() => Shows (Dc + "taskNumber") && TextOf (Dc + "taskNumber") == task, 10, "task " + task);
    }

    /// <summary>Taps the word's letters on the pan, then releases.</summary>
    static void Word (string word)
    {
        Transform pan = Find (Dc + "Pan").transform;
        var used = new List<int> ();
        foreach (char ch in word) {
            // This takes the first tile that has not been tapped yet and whose label is the
            // letter, so a letter that appears twice in a word uses two different tiles. If the
            // pan lacks the letter, First throws and the test fails.
            int i = Enumerable.Range (0, pan.childCount).First (n => !used.Contains (n) && pan.GetChild (n).GetComponentInChildren<Text> ().text == ch.ToString ());
            used.Add (i);
            // "#i" addresses the pan's child by its index.
            Tap (Dc + "Pan/#" + i);
        }
        // Tapping the pan itself is the release that submits the tapped letters as one word.
        Tap (Dc + "Pan");
    }

    void Finish (DateTime day, int count)
    {
        // This posts SetChallenge for challenge ids 1 through count on the given day, with the
        // date formatted yyyy-MM-dd; a count of 0 posts nothing.
        for (int id = 1; id <= count; id++)
            Post ("SetChallenge", ClientUser.deviceid, "ruby=0&challid=" + id + "&day=" + day.ToString ("yyyy-MM-dd"));
    }

    static string Rows ()
    {
        Transform region = Find (Dc + "wordRegion").transform;
        // A child that has a LineWord becomes one underscore per child, which are its empty letter
        // slots, and any other child becomes its Text; the parts are joined with "|". For example,
        // a 3-letter row reads "___".
        return string.Join ("|", Enumerable.Range (0, region.childCount).Select (i => region.GetChild (i))
            .Select (r => r.GetComponent<LineWord> () != null ? new string ('_', r.childCount) : r.GetComponent<Text> ().text));
    }

    static int Stars (int day)
    {
        // This counts which of the objects Star1, Star2 and Star3 under that day's cell are
        // active, giving a number from 0 to 3.
        return Enumerable.Range (1, 3).Count (s => Find (Cal + "days/#" + day + "/Star" + s).activeSelf);
    }

    [Fact]
    public void TaskOneShowsItsInstructionsPlaceholderLinesRewardAndTarget ()
    {
        Play ();
        // Task one asks for words of 2, 3 and 4 letters, worth 10, 20 and 30 points, and each
        // instruction is followed by a row of that many empty slots.
        Assert.Equal ("Word 2 characters:10 points|__|Word 3 characters:20 points|___|Word 4 characters:30 points|____", Rows ());
        // The bonus of 2 is the same as task one's reward in the five-task test.
        Assert.Equal ("2", TextOf (Dc + "bonusText"));
        Assert.Equal ("0/80", TextOf (Dc + "progressText"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void WordsAreJudgedByLengthListRepeatAndTheOnlineCheck ()
    {
        Play ();
        TextPreview preview = Find (Dc + "textPreview").GetComponent<TextPreview> ();
        // A one-letter word is outside the task's lengths, so the preview rejects it without
        // calling the server.
        Word ("S");
        Assert.Equal ("INVALID LENGTH", preview.text.text);
        Run (1);
        Word ("NOTE");
        // A listed 4-letter word adds its 30 points toward the target of 80.
        Assert.Equal ("30/80", TextOf (Dc + "progressText"));
        Assert.Equal ("NOTE", string.Concat (Find (Dc + "wordRegion").GetComponentsInChildren<Text> ().Select (t => t.text)));
        Run (1);
        Word ("NOTE");
        // Sending a word that has already been found gives the preview its existColor.
        Assert.Equal (preview.existColor, preview.text.color);
        Run (1);
        // Sent twice before the online check answers, the word counts once.
        Word ("STONE");
        Word ("STONE");
        // The 5-letter word adds 40 points, from 30 to 70, and adds them only once.
        RunUntil (() => TextOf (Dc + "progressText") == "70/80", 5, "the online check");
        Run (0.5f);
        // The server's stored record for today now holds the accepted word, listed after NEST.
        Assert.Contains ("NEST,STONE\"", Post ("GetChallenge", ClientUser.deviceid, "day=" + ClientUser.date));
        Run (1);
        Word ("TSONE");
        // This rearrangement of the same letters fails the online check, so it turns wrongColor
        // and the progress stays at 70.
        RunUntil (() => preview.text.color == preview.wrongColor, 5, "the wrong colour");
        Assert.Equal ("70/80", TextOf (Dc + "progressText"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void FinishingEachTaskCreditsItsRewardAndContinueLeadsThroughFiveToHome ()
    {
        Play ();
        // words[task] finishes task task + 1, and rewards[task] is the rubies that finishing it
        // credits.
        string[][] words = { new[] { "NOTE", "TONE", "NEST" }, new[] { "BREAD", "BEARD", "BEAD" }, new[] { "SHORE", "HORSE", "HOSE" }, new[] { "PAIN", "PINT" }, new[] { "CLEAN", "LANCE" } };
        int[] rewards = { 2, 3, 5, 2, 4 };
        int rubies = CurrencyController.GetBalance ();
        for (int task = 0; task < 5; task++) {
            // Each task begins with its counter updated and its progress reset to "0/", so the
            // loop waits for both before it taps.
            RunUntil (() => TextOf (Dc + "taskNumber") == (task + 1) + "/5" && TextOf (Dc + "progressText").StartsWith ("0/"), 10, "the next task");
            foreach (string w in words [task])
                Word (w);
            RunUntil (() => Shows (Dc + "taskPanel") && Find (Dc + "taskPanel/ContinueButton").GetComponent<Button> ().enabled, 10, "the task panel");
            // The balance grows by each reward in turn: +2, +3, +5, +2, +4, for 16 over the five
            // tasks.
            Assert.Equal (rubies += rewards [task], CurrencyController.GetBalance ());
            // Only the first task + 1 of the panel's five progress marks are white, one for each
            // task finished.
            Assert.Equal (task + 1, Enumerable.Range (0, 5).Count (i => Find (Dc + "taskPanel/progress" + i).GetComponent<Image> ().color == Color.white));
            if (task < 4)
                Tap (Dc + "taskPanel/ContinueButton");
        }
        // After the fifth task there is no Continue button, and the Home button moves to the
        // centre, at anchored x 0.
        Assert.False (Shows (Dc + "taskPanel/ContinueButton"));
        Assert.Equal (0, ((RectTransform)Find (Dc + "taskPanel/HomeButton").transform).anchoredPosition.x);
        // The month summary on the server counts today's five finished tasks.
        Assert.Contains ("\"count\":5", Post ("MonthChallenge", ClientUser.deviceid, "Month=" + DateTime.Now.Month + "&Year=" + DateTime.Now.Year));
        Tap (Dc + "taskPanel/HomeButton");
        RunUntil (() => Engine.SceneName == "Home", 5, "Home");
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void WithTheServerDownTheDisconnectPanelShowsAndRetryAsksAgain ()
    {
        SignUp ("Ann");
        Tap ("emailButton");
        StopServer ();
        Tap ("emailPanel/content/challengeItem(Clone)/PlayClick");
        RunUntil (() => Shows (Dc + "disconnectPanel"), 10, "the disconnect panel");
        // A new server is started on the HTTP port taken from serverUrl and the Photon port after
        // the colon in photonAddress, so the client reaches it at the same addresses.
        var again = new GameServer (new Uri (serverUrl).Port, int.Parse (photonAddress.Split (':') [1]), 2);
        again.Start ();
        try {
            Tap (Dc + "disconnectPanel/RetryButtonClick");
            RunUntil (() => TextOf (Dc + "taskNumber") == "1/5", 10, "task 1");
            Assert.False (Shows (Dc + "disconnectPanel"));
        } finally {
            // The restarted server is stopped in finally, so this happens even when an assertion
            // fails.
            again.Stop ();
        }
    }

    [Fact]
    public void TheMascotEatsACookieForEachWordAndCheersAfterTheLast ()
    {
        Play ();
        PlayerAvatar mascot = Find (Dc + "PlayerAvatar").GetComponent<PlayerAvatar> ();
        Word ("NOTE");
        // The word sends a cookie tweening toward the mascot, which plays "Eat New".
        Assert.Equal ("Eat New", mascot.avatar.AnimationName);
        Assert.NotNull (mascot.cookie.GetComponent<iTween> ());
        Run (0.6f);
        // By 0.6 seconds the cookie has reached the eating point and been hidden.
        Assert.False (mascot.cookie.activeSelf);
        Assert.Equal (mascot.eatingPoint.transform.position, mascot.cookie.transform.position);
        // Eating takes 2 s (at whole frames a little more); "Fun" then lasts 1 s.
        Run (1.8f);
        Assert.Equal ("Idle New", mascot.avatar.AnimationName);
        Word ("TONE");
        // Each word gets more than the 2-second eating time, so the mascot is idle again before
        // the next cookie.
        Run (2.4f);
        Word ("NEST");
        Run (2.5f);
        // NEST is task one's last word, so after eating the mascot switches to "Fun".
        Assert.Equal ("Fun", mascot.avatar.AnimationName);
        Run (1);
        Assert.Equal ("Idle New", mascot.avatar.AnimationName);
    }

    [Fact]
    public void TheCalendarShowsStarsByMonthAndPlaysOnlyToday ()
    {
        SignUp ("Ann");
        // Last month's days 1, 2 and 3 get 1, 3 and 5 tasks done; day 4 gets none.
        DateTime last = DateTime.Now.AddMonths (-1);
        for (int day = 1; day <= 3; day++)
            Finish (new DateTime (last.Year, last.Month, day), new[] { 1, 3, 5 } [day - 1]);
        Tap ("ShowDailyChallenge");
        Run (0.5f);
        // MoveLeft steps the calendar back one month, and its label is compared with the month
        // name in the invariant culture.
        Tap (Cal + "MoveLeft");
        Run (0.5f);
        Assert.Equal (last.ToString ("MMMM", System.Globalization.CultureInfo.InvariantCulture), TextOf (Cal + "labelMonth"));
        // Stars follow the tasks done: 1 task gives 1 star, 3 give 2, 5 give 3, and none gives 0.
        Assert.Equal (new[] { 1, 2, 3, 0 }, new[] { Stars (1), Stars (2), Stars (3), Stars (4) });
        Tap (Cal + "days/#1");
        Tap (Cal + "OnPlayClick");
        // A past day can be selected but not played.
        Assert.Equal ("The challenge is out of date.", Toast ());
        Tap (Cal + "MoveRight");
        Run (0.5f);
        // Back on the current month, Play loads the challenge scene and the dialog goes away.
        Tap (Cal + "OnPlayClick");
        RunUntil (() => Engine.SceneName == "DailyChallenge", 5, "the challenge");
        Assert.False (Shows (Cal.TrimEnd ('/')));
    }

    [Fact]
    public void ACalendarDayWithAllFiveDoneRefusesPlay ()
    {
        SignUp ("Ann");
        Finish (DateTime.Now, 5);
        Tap ("ShowDailyChallenge");
        Run (0.5f);
        // All five tasks done today give today's cell its three stars.
        Assert.Equal (3, Stars (DateTime.Now.Day));
        Tap (Cal + "OnPlayClick");
        Assert.Equal ("You had finished the challenge!", Toast ());
    }

    [Fact]
    public void ADayResumesAtItsFirstOpenTaskWhoseTypeSetsTheLengths ()
    {
        Play (2);
        // With two tasks done, the scene resumes at task three, which asks for 4- and 5-letter
        // words worth 30 and 40 points, with a target of 100.
        Assert.Equal ("Word 4 characters:30 points|____|Word 5 characters:40 points|_____", Rows ());
        // The bonus of 5 matches task three's reward in the five-task test.
        Assert.Equal ("5", TextOf (Dc + "bonusText"));
        Assert.Equal ("0/100", TextOf (Dc + "progressText"));
        Word ("HOE");
        // A 3-letter word gets a toast that names the task's allowed lengths.
        Assert.Equal ("You have to select word from 4 to 5 characters!", Toast ());
    }

    [Fact]
    public void WithTheServerGoneMidTaskAnUnlistedWordIsWrongAndContinueStaysDisabled ()
    {
        Play ();
        Word ("NOTE");
        Word ("TONE");
        // Both listed words are in before the server stops, so only the unlisted word needs the
        // online check.
        StopServer ();
        TextPreview preview = Find (Dc + "textPreview").GetComponent<TextPreview> ();
        Word ("STONE");
        // With no server to answer, the unlisted word is judged wrong.
        RunUntil (() => preview.text.color == preview.wrongColor, 5, "the wrong colour");
        Word ("NEST");
        // The last listed word still completes the task and opens the panel.
        RunUntil (() => Shows (Dc + "taskPanel"), 5, "the task panel");
        Run (1);
        // With the server gone, Continue stays disabled one second after the panel opens.
        Assert.False (Find (Dc + "taskPanel/ContinueButton").GetComponent<Button> ().enabled);
        Assert.Empty (Engine.Exceptions);
    }
}
