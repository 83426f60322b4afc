// The daily word-picture game, opened from Home's daily game button after login.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Reads the controller's private word by reflection. It finds slots, keys and pictures as the
/// active children under letters, keyboard and sources.
/// </summary>
public class WordPictureTests : GameTest
{
    const string W = "WordPicture/";
    // Each level's pictures (stubs/server/data/word_pic.json).
    static readonly Dictionary<string, string> Pictures = new Dictionary<string, string> {
        { "GARDEN", "flower.png spade.png seeds.png" }, { "WINTER", "snow.png scarf.png" }, { "KITCHEN", "oven.png pan.png spoon.png kettle.png" }
    };

    void OpenGame (int score = 0, int rubies = 50)
    {
        SignUp ("Ann");
        // Score and ruby balance are set after sign-up and before the game opens, so the win
        // window's totals and the hint purchases start from them.
        ClientUser.user.Score = score;
        CurrencyController.SetBalance (rubies);
        Tap ("Home/dailyGameButton");
        Run (0.1f);
        WaitLevel ();
    }

    // Waits for the current word's pictures and keys.
    void WaitLevel ()
    {
        // A level counts as ready once its word is known, the shown pictures match that word's
        // list in order, and twelve keys are active.
        RunUntil (() => Word () != null && Shown ().SequenceEqual (Pictures [Word ()].Split (' ')) && Clones ("keyboard").Length == 12, 30, "the level");
    }

    static string Word ()
    {
        return (string)typeof(WordPictureController).GetField ("word", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (Find ("WordPicture").GetComponent<WordPictureController> ());
    }

    // The shown clones beside a template.
    static GameObject[] Clones (string parent)
    {
        Transform t = Find (W + parent).transform;
        // Only active children count, so the inactive template is left out.
        return Enumerable.Range (0, t.childCount).Select (i => t.GetChild (i).gameObject).Where (g => g.activeSelf).ToArray ();
    }

    static string Tmp (GameObject g)
    {
        return g.GetComponentInChildren<TextMeshProUGUI> ().text;
    }

    static string Slots ()
    {
        // Empty slots read as '_'. For CAT with only A typed into the second slot, this gives
        // "_A_".
        return string.Concat (Clones ("letters").Select (g => Tmp (g) == "" ? "_" : Tmp (g)));
    }

    static void Key (char letter)
    {
        // Taps the first active key labelled with the letter. Host.Tap must answer "ok", meaning
        // the tap went through.
        Assert.Equal ("ok", Host.Tap (Clones ("keyboard").First (g => Tmp (g) == "" + letter)));
    }

    static string[] Shown ()
    {
        return Clones ("sources").Select (g => g.GetComponentInChildren<Image> ().sprite.name).ToArray ();
    }

    // Buys a hint through the hint window; returns the price it showed.
    static string Hint ()
    {
        Tap (W + "ShowHintWindow");
        string price = TextOf (W + "hintWindow/dialog/hintRuby");
        Tap (W + "hintWindow/dialog/ShowHint");
        return price;
    }

    void Win (string word)
    {
        foreach (char c in word)
            Key (c);
        Assert.True (Shows (W + "winWindow"));
        Tap (W + "winWindow/dialog/NextLevel");
    }

    // Fails a test whose game code threw.
    public override void Dispose ()
    {
        // The exceptions are copied before base.Dispose tears the engine down. They are checked
        // afterwards, so teardown runs even when the assertion fails.
        List<Exception> thrown = Engine.Exceptions.ToList ();
        base.Dispose ();
        Assert.Empty (thrown);
    }

    [Fact]
    public void TheFirstLevelShowsItsPicturesASlotPerLetterAndTwelveKeysHoldingTheWord ()
    {
        OpenGame ();
        string word = Word ();
        Assert.Equal (Pictures [word].Split (' '), Shown ());
        Assert.Equal (new string ('_', word.Length), Slots ());
        // The labels of the keys found in the word, split into characters and sorted, equal the
        // word's sorted letters, so each letter has its own key.
        Assert.Equal (word.OrderBy (c => c), Clones ("keyboard").Select (Tmp).Where (word.Contains).SelectMany (k => k).OrderBy (c => c));
    }

    [Fact]
    public void KeysFillSlotsLeftToRightAndTappingASlotClearsItAndEndsTheTutorial ()
    {
        OpenGame ();
        string word = Word ();
        Key (word [1]);
        Key (word [0]);
        // word[1] and then word[0] fill the first two slots, so those slots hold the first two
        // letters in reverse.
        Assert.Equal (word.Substring (0, 2).Reverse (), Slots ().Take (2));
        Assert.Equal ("Tap to remove", TextOf (W + "hand"));
        // Slot names count from 1, so #1 is the first slot. Clearing it removes word[1], hides the
        // hand and saves WORDPIC_TUT as 1.
        Tap (W + "letters/#1");
        Assert.Equal ("_" + word [0] + new string ('_', word.Length - 2), Slots ());
        Assert.False (Shows (W + "hand"));
        Assert.Equal (1, PlayerPrefs.GetInt ("WORDPIC_TUT", 0));
        Key (word [2]);
        // Keys fill the leftmost empty slot, so word[2] lands in the freed first slot rather than
        // after word[0].
        Assert.Equal ("" + word [2] + word [0], Slots ().Substring (0, 2));
    }

    [Fact]
    public void TheRightWordShowsTheWinWindowWithTheLevelsRubiesAndTheRunningScore ()
    {
        OpenGame (score: 40);
        string word = Word ();
        foreach (char c in word.Substring (0, word.Length - 1))
            Key (c);
        // A wrong last letter fills every slot without winning.
        Key (Clones ("keyboard").Select (Tmp).First (k => !word.Contains (k)) [0]);
        Assert.False (Shows (W + "winWindow"));
        // Clears the last slot, #n where n is the word's length, so the right letter can be typed
        // there.
        Tap (W + "letters/#" + word.Length);
        Key (word [word.Length - 1]);
        Assert.True (Shows (W + "winWindow"));
        Assert.Equal ("10", TextOf (W + "winWindow/dialog/scoreLevel"));
        // The level pays 10, and the running score is 40 + 10 = 50.
        Assert.Equal ("50", TextOf (W + "winWindow/dialog/scoreAll"));
    }

    [Fact]
    public void HintsCost30Then60Then90RevealALetterAndTooFewRubiesOpenTheShop ()
    {
        OpenGame (rubies: 200);
        string word = Word ();
        int balance = 200;
        for (int price = 30; price <= 120; price += 30) {
            Assert.Equal (price.ToString (), Hint ());
            // Hints at 30, 60 and 90 each charge their price and reveal one more letter, 180 in
            // all. The fourth shows 120 but charges nothing, since only 20 rubies remain, and the
            // shop opens instead.
            balance -= price <= 90 ? price : 0;
            Assert.Equal (balance, CurrencyController.GetBalance ());
            string slots = Slots ();
            Assert.Equal (Math.Min (price / 30, 3), slots.Count (c => c != '_'));
            // Each revealed letter stands at its own position in the word, and the other slots
            // stay empty.
            Assert.Equal (slots, string.Concat (word.Select ((c, i) => slots [i] == '_' ? '_' : c)));
        }
        Assert.True (Shows ("Shop(Clone)"));
    }

    [Fact]
    public void AfterTheLastLevelTheSlideShowCyclesTheScoreIsSubmittedAndTheDailyGameWaitsUntilTomorrow ()
    {
        OpenGame ();
        var pictures = new List<string> ();
        // The first two levels are won inside the loop and the third after it, collecting each
        // level's pictures in order.
        for (int level = 0; level < 3; level++) {
            WaitLevel ();
            pictures.AddRange (Shown ());
            if (level < 2)
                Win (Word ());
        }
        Win (Word ());
        // The score counts as submitted once a SubmitWordPicScore call carries lvid=1.
        RunUntil (() => CallsTo ("SubmitWordPicScore").Any (c => c.Contains ("lvid=1")), 10, "the score");
        Assert.True (Shows (W + "completedPanel"));
        Run (1.5f);
        string[] sentences = { "Plant seeds", "Snow falls", "Cook dinner" };
        // After 1.5 seconds the slides change every 3 seconds, cycling through the three
        // sentences. The fourth slide repeats the first sentence but shows the fourth collected
        // picture.
        for (int slide = 0; slide < 4; slide++) {
            Assert.StartsWith (sentences [slide % 3], TextOf (W + "completedPanel/dialog/sentence"));
            Assert.Equal (pictures [slide], Find (W + "completedPanel/dialog/slideShow").GetComponent<Image> ().sprite.name);
            Run (3);
        }
        Tap (W + "completedPanel/dialog/GoHome");
        RunUntil (() => Engine.SceneName == "Home", 5, "Home");
        Run (0.1f);
        RunUntil (() => Shows ("Home/dailyGameButton"), 30, "the login");
        // The fill tracks the minutes of the day elapsed out of 1440, within two minutes.
        Assert.InRange (Find ("Home/dailyGameButton/fill").GetComponent<Image> ().fillAmount * 1440 - DateTime.Now.TimeOfDay.TotalMinutes, -2, 2);
        Tap ("Home/dailyGameButton");
        Run (0.2f);
        Assert.Equal ("YOU NEED WAIT FOR TOMOROW TO PLAY!", TextOf ("Home/dailyGamePanel/dialog"));
    }

    [Fact]
    public void HintedSlotsAreSkippedAndKeptTheLastHintWinsAndPricesRestartEachLevel ()
    {
        OpenGame (rubies: 1000);
        string word = Word ();
        Hint ();
        // hinted is the index of the revealed slot. That letter is left out of the word typed
        // next.
        int hinted = Slots ().TakeWhile (c => c == '_').Count ();
        // A hinted slot cannot be tapped clear.
        Assert.NotEqual ("ok", Host.Tap (Find (W + "letters/#" + (hinted + 1))));
        Win (word.Remove (hinted, 1));
        WaitLevel ();
        word = Word ();
        for (int n = 1; n <= word.Length; n++)
            Assert.Equal ((30 * n).ToString (), Hint ());
        Assert.Equal (word, Slots ());
        Assert.True (Shows (W + "winWindow"));
        Assert.False (Shows (W + "ShowHintWindow"));
        // Spent: 30 on the first level plus 30 + 60 + … + 30n = 15n(n + 1). For n = 5 that is 450,
        // leaving 1000 - 30 - 450 = 520.
        Assert.Equal (1000 - 30 - 15 * word.Length * (word.Length + 1), CurrencyController.GetBalance ());
        Tap (W + "winWindow/dialog/NextLevel");
        WaitLevel ();
        Assert.True (Shows (W + "ShowHintWindow"));
    }

    [Fact]
    public void WhenTheLevelsCannotLoadNoLevelShows ()
    {
        SignUp ("Ann");
        // Points the service at a local port where nothing answers, so the levels cannot load.
        ClientUser.serviceUrl = "http://127.0.0.1:1/services/WordGame";
        Tap ("Home/dailyGameButton");
        Run (2);
        Assert.Empty (Clones ("letters").Concat (Clones ("keyboard")));
    }
}
