// The bonus games SwapWord, WordCompound and WordMatch, driven with the pointer and the calls a player's drags make.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The bonus scenes are opened and played through the base test's helpers, and results are read
/// back from the shown texts, the currency balance and the calls sent to the server.
/// </summary>
public class BonusTests : GameTest
{
    /// <summary>pointer, call &lt;Scene&gt;Controller.down, pointer, call &lt;Scene&gt;Controller.up, as typed in the console.</summary>
    void Drag (string scene, string down, string up, Vector3 from, Vector3 to)
    {
        // Each Run between the steps lets frames pass with the pointer at the current position
        // before the next call, so the scene sees the pointer start at from and end at to.
        Input.mousePosition = from;
        Assert.Equal ("ok", Host.Execute ("call " + scene + " " + scene + "Controller." + down));
        Run (0.1f);
        Input.mousePosition = to;
        Run (0.1f);
        Assert.Equal ("ok", Host.Execute ("call " + scene + " " + scene + "Controller." + up));
        Run (0.1f);
    }

    static TextMeshProUGUI[] Letters (bool top)
    {
        // Letters above y 0 form the top row and the rest the bottom row. Sorting by x makes an
        // index into the result a column number.
        return Find ("SwapWord/container").GetComponentsInChildren<TextMeshProUGUI> ().Where (t => t.transform.position.y > 0 == top).OrderBy (t => t.transform.position.x).ToArray ();
    }

    static string Row (bool top)
    {
        // The row reads left to right. It is empty until the board has letters.
        return string.Concat (Letters (top).Select (t => t.text));
    }

    /// <summary>Opens the scene and waits for the first board (play starts a frame after its last tile).</summary>
    void OpenSwapWord ()
    {
        Open ("SwapWord");
        // The bottom row holding five letters marks the first board as built.
        RunUntil (() => Row (false).Length == 5, 5, "the board");
        Run (0.1f);
    }

    void Swap (int column, bool fromTop)
    {
        // The tile in this column is dragged onto the tile in the same column of the other row.
        // The run of one second lets the swap finish before the rows are read.
        Drag ("SwapWord", "PointerDown", "PointerUp", Letters (fromTop) [column].transform.position, Letters (!fromTop) [column].transform.position);
        Run (1);
    }

    [Fact]
    public void SwapWordSwappingTheColumnsBackPaysTheLevelAndTimeOutsLeadToTheTotals ()
    {
        OpenSwapWord ();
        Assert.Equal ("1/4", TextOf ("SwapWord/levelText"));
        // APPLE over LEMON with two columns' letters swapped.
        int[] swapped = Enumerable.Range (0, 5).Where (c => Row (true) [c] != "APPLE" [c]).ToArray ();
        Assert.Equal (2, swapped.Length);
        // Each swapped column holds LEMON's letter on top and APPLE's below, so the two rows
        // traded exactly those letters.
        Assert.All (swapped, c => Assert.Equal ("LEMON" [c] + "" + "APPLE" [c], Row (true) [c] + "" + Row (false) [c]));

        Swap (swapped [0], true);
        // After one swap that column is right, but the other swapped column still keeps the top
        // row from reading APPLE.
        Assert.Equal ("APPLE" [swapped [0]], Row (true) [swapped [0]]);
        Assert.NotEqual ("APPLE", Row (true));
        // On the last row a tile swaps with the one above it.
        Swap (swapped [1], false);
        Assert.Equal ("APPLE", Row (true));
        Assert.Equal ("LEMON", Row (false));
        // The shown count reaches 1 while the balance is still 0, so the level's pay is counted up
        // on screen before it is credited.
        RunUntil (() => TextOf ("SwapWord/rubyText") == "1", 5, "the count");
        Assert.All (Letters (true).Concat (Letters (false)), t => Assert.Equal (1.1f, t.transform.localScale.x, 3));
        Assert.Equal (0, CurrencyController.GetBalance ());
        // The text and the balance both reach 5 only once level 2 starts.
        RunUntil (() => TextOf ("SwapWord/levelText") == "2/4", 5, "level 2");
        Assert.Equal ("5", TextOf ("SwapWord/rubyText"));
        Assert.Equal (5, CurrencyController.GetBalance ());

        // The remaining levels are left to time out, and the totals still show one solved level
        // and 5 rubies, so the timeouts pay nothing.
        RunUntil (() => Shows ("SwapWord/winPanel"), 200, "the totals");
        Assert.Equal ("1", TextOf ("SwapWord/winPanel/totalScoreText"));
        Assert.Equal ("5", TextOf ("SwapWord/winPanel/totalRubyText"));
        Assert.Equal (5, CurrencyController.GetBalance ());
        Tap ("SwapWord/winPanel/NextGame");
        Run (0.1f);
        Assert.Equal ("Home", Engine.SceneName);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void SwapWordATileLetGoWhereItWasTakenStaysAndHomeLeavesTheTotals ()
    {
        OpenSwapWord ();
        string top = Row (true);
        // The cell's centre, 8 above its letter.
        Vector3 cell = Letters (true) [0].transform.position + new Vector3 (0, 8);
        // The tile is let go on the very point where it was taken.
        Drag ("SwapWord", "PointerDown", "PointerUp", cell, cell);
        Run (1);
        Assert.Equal (top, Row (true));
        // With nothing solved, every level times out, and the totals show no rubies.
        RunUntil (() => Shows ("SwapWord/winPanel"), 250, "the totals");
        Assert.Equal ("0", TextOf ("SwapWord/winPanel/totalRubyText"));
        Tap ("SwapWord/winPanel/GoHome");
        Run (0.1f);
        Assert.Equal ("Home", Engine.SceneName);
        Assert.Empty (Engine.Exceptions);
    }

    static Transform Tile (string name)
    {
        // The search includes inactive children. Tiles are named level and index, as "2,1", and
        // each level's pair belongs in the slot of the same number.
        return Find ("WordCompound/container").GetComponentsInChildren<Transform> (true).First (t => t.name == name);
    }

    static bool TilesLoaded ()
    {
        // Eight pictures loaded means both tiles of each of the four levels are ready.
        return Shows ("WordCompound/container") && Find ("WordCompound/container/tiles").GetComponentsInChildren<Image> ().Count (i => i.sprite != null) == 8;
    }

    void Drop (string tile, int slot)
    {
        Drag ("WordCompound", "MousePointerDown", "MousePointerUp", Tile (tile).position, Find ("WordCompound/container/slots/" + slot).transform.position);
    }

    static string Answer (int slot)
    {
        // null stands for a slot whose answer is hidden. Otherwise the slot's text is returned.
        return Shows ("WordCompound/container/slots/" + slot + "/answer") ? TextOf ("WordCompound/container/slots/" + slot) : null;
    }

    [Fact]
    public void WordCompoundEveryRightPairWinsPaysAndSubmitsTheLevels ()
    {
        Open ("WordCompound");
        Assert.True (Shows ("WordCompound/howToPlay"));
        Assert.False (Shows ("WordCompound/container"));
        Tap ("WordCompound/howToPlay/OnCloseHowToPlay");
        RunUntil (TilesLoaded, 5, "the tiles");
        Assert.Equal ("20", TextOf ("WordCompound/rubyText"));

        // Both tiles of level 0 in slot 0 join into APPLE.
        Drop ("0,0", 0);
        Drop ("0,1", 0);
        Run (1);
        Assert.Equal ("APPLE", Answer (0));
        // A locked tile can't be taken to another slot.
        Drop ("0,0", 1);
        // The tile stays under place0, and three parents up sits slot 0.
        Assert.Equal ("place0", Tile ("0,0").parent.name);
        Assert.Equal ("0", Tile ("0,0").parent.parent.parent.name);

        // Levels 1 to 3 are each dropped into the slot of their own number.
        for (int level = 1; level < 4; level++)
        {
            Drop (level + ",0", level);
            Drop (level + ",1", level);
        }
        RunUntil (() => Shows ("WordCompound/winPanel"), 5, "the win");
        Assert.Equal ("BEDBUG", Answer (3));
        Assert.Equal ("Show", Find ("WordCompound/winPanel").GetComponentInChildren<Animator> ().lastTrigger);
        // The win pays the 20 shown on the ruby text at the start.
        Assert.Equal (20, CurrencyController.GetBalance ());
        // One submit call carries all four level ids.
        Assert.Contains (CallsTo ("SubmitWordCompoundScore"), c => c.Contains ("lsid=101,102,103,104"));
        Tap ("WordCompound/winPanel/OnContinueLevel_Click");
        Run (0.1f);
        Assert.Equal ("Home", Engine.SceneName);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void WordCompoundAMismatchedPairStaysOpenAndAFullSlotSendsATileBack ()
    {
        Open ("WordCompound");
        Tap ("WordCompound/howToPlay/OnCloseHowToPlay");
        RunUntil (TilesLoaded, 5, "the tiles");
        Drop ("0,0", 0);
        // Tiles of levels 0 and 1 share slot 0 without making a word.
        Drop ("1,0", 0);
        Run (1);
        Assert.Null (Answer (0));
        Drop ("1,1", 0);
        // A third tile dropped on the full slot goes back to the tiles parent.
        Assert.Equal ("tiles", Tile ("1,1").parent.name);
        // A tile of the open pair moves on to another slot.
        Drop ("1,0", 1);
        Drop ("1,1", 1);
        Drop ("0,1", 0);
        Run (1);
        Assert.Equal ("APPLE", Answer (0));
        Assert.Equal ("PIGPEN", Answer (1));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void WordCompoundTimeOutLosesRetryWatchesAVideoForANewPackAndTheHowToPlayShowsOnce ()
    {
        Open ("WordCompound");
        Tap ("WordCompound/howToPlay/OnCloseHowToPlay");
        RunUntil (TilesLoaded, 5, "the tiles");
        Engine.Run (240, false, 4);
        // The lose panel, together with a time of 0, shows that the round ran out of time during
        // the long run above.
        RunUntil (() => Shows ("WordCompound/losePanel"), 5, "the loss");
        Assert.Equal ("0", TextOf ("WordCompound/progressTime"));
        Assert.Equal ("Show", Find ("WordCompound/losePanel").GetComponentInChildren<Animator> ().lastTrigger);
        // After the loss the tiles no longer move.
        Drop ("0,0", 0);
        Drop ("0,1", 0);
        Assert.Null (Answer (0));
        Tap ("WordCompound/losePanel/OnHome_Click");
        Run (0.1f);
        Assert.Equal ("Home", Engine.SceneName);

        // The scene is loaded again without the Home screen, and this time the how-to-play panel
        // stays hidden.
        UnityEngine.SceneManagement.SceneManager.LoadScene ("WordCompound");
        Run (0.1f);
        Assert.False (Shows ("WordCompound/howToPlay"));
        RunUntil (TilesLoaded, 5, "the tiles");
        Engine.Run (240, false, 4);
        RunUntil (() => Shows ("WordCompound/losePanel"), 5, "the loss");
        BonusPack lost = GameState.bonusPack;
        // The old pack's level 2 is changed, so TEAPOT below proves that the retry built its tiles
        // from a new pack.
        lost.levels [2].words [0] = "LOST";
        Tap ("WordCompound/losePanel/OnRetry_Click");
        Run (0.1f);
        Assert.False (Shows ("WordCompound/losePanel"));
        RunUntil (TilesLoaded, 5, "the new tiles");
        Assert.NotSame (lost, GameState.bonusPack);
        Assert.False (Shows ("WordCompound/progressEnd"));
        Drop ("2,0", 2);
        Drop ("2,1", 2);
        Run (1);
        Assert.Equal ("TEAPOT", Answer (2));
        // A solved pair alone pays nothing; the pay comes only with the win.
        Assert.Equal (0, CurrencyController.GetBalance ());
        // The last tile, held over its slot when the time runs out, is dropped there, and the win pays once.
        foreach (string tile in new[] { "0,0", "0,1", "1,0", "1,1", "3,0" })
            Drop (tile, tile [0] - '0');
        // The pointer goes down on the last tile and moves over slot 3 with no up call, so the
        // tile is still held when time runs out.
        Input.mousePosition = Tile ("3,1").position;
        Assert.Equal ("ok", Host.Execute ("call WordCompound WordCompoundController.MousePointerDown"));
        Input.mousePosition = Find ("WordCompound/container/slots/3").transform.position;
        Engine.Run (240, false, 4);
        RunUntil (() => Shows ("WordCompound/winPanel"), 5, "the win");
        // The balance is 20, not 40, so the win was paid once.
        Assert.Equal (20, CurrencyController.GetBalance ());
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void WordCompoundTilesWhosePicturesFailStillPairByTheirLevels ()
    {
        Open ("WordCompound");
        Tap ("WordCompound/howToPlay/OnCloseHowToPlay");
        Transform tiles = Find ("WordCompound/container/tiles").transform;
        // Two pictures are allowed to load before the server stops, so the other tiles' pictures
        // fail.
        RunUntil (() => tiles.GetComponentsInChildren<Image> ().Count (i => i.sprite != null) == 2, 5, "two tiles");
        StopServer ();
        Run (1);
        // Each failed picture's grandparent is its tile.
        Transform[] failed = tiles.GetComponentsInChildren<Image> ().Where (i => i.name == "picture" && i.sprite == null).Select (i => i.transform.parent.parent).ToArray ();
        Drag ("WordCompound", "MousePointerDown", "MousePointerUp", failed [0].position, Find ("WordCompound/container/slots/0").transform.position);
        Drag ("WordCompound", "MousePointerDown", "MousePointerUp", failed [1].position, Find ("WordCompound/container/slots/0").transform.position);
        Run (1);
        // A word should appear only when the two failed tiles share a level digit. For example,
        // "2,0" and "2,1" pair up, while "2,0" and "3,1" do not.
        Assert.Equal (failed [0].name [0] == failed [1].name [0], Answer (0) != null);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void WordMatchALineFromAWordStaysOnItsPictureAndVanishesOnAnother ()
    {
        Open ("WordMatch");
        // The check waits until picture1 has its sprite before the words are read.
        RunUntil (() => Find ("WordMatch/container/picture1/image").GetComponent<Image> ().sprite != null, 5, "the pictures");
        Assert.Equal ("APPLE", TextOf ("WordMatch/container/word0"));
        Assert.Equal ("LEMON", TextOf ("WordMatch/container/word1"));
        Transform container = Find ("WordMatch/container").transform;
        // The check counts the line copies inside the container.
        System.Func<RectTransform[]> lines = () => container.GetComponentsInChildren<RectTransform> ().Where (t => t.name == "line(Clone)").ToArray ();

        Drag ("WordMatch", "MousePointerDown", "MousePointerUp", Find ("WordMatch/container/word0").transform.position, Find ("WordMatch/container/picture0").transform.position);
        RectTransform line = Assert.Single (lines ());
        // From the word's point (-100,150) to the picture's (125,150).
        Assert.Equal (225, line.sizeDelta.x, 3);
        Assert.Equal (Color.red, line.GetComponent<Image> ().color);

        // A second line from word1 onto the same picture vanishes, leaving the first line the only
        // one.
        Drag ("WordMatch", "MousePointerDown", "MousePointerUp", Find ("WordMatch/container/word1").transform.position, Find ("WordMatch/container/picture0").transform.position);
        Assert.Same (line, Assert.Single (lines ()));
        Assert.Empty (Engine.Exceptions);
    }
}
