// The puzzle packs and the sliding-letter puzzle: catalogue and its cached copy, download, play, drags, a win and its progress.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the puzzle scenes through GameTest's helpers. It reads GridController's private matrix,
/// items and gameStatus by reflection, so each test sees the grid as the controller holds it.
/// </summary>
public class PuzzleTests : GameTest
{
    /// <summary>
    /// Looked up again on every use, so it follows the WordPuzzle scene that a later Play or Open
    /// loads afresh.
    /// </summary>
    static PuzzleController Puzzle => Find ("WordPuzzle").GetComponent<PuzzleController> ();

    /// <summary>
    /// Reads a private instance field declared on GridController from the current PuzzleController.
    /// If the name is not found there, GetField returns null and the GetValue call throws.
    /// </summary>
    static T Field<T> (string name) => (T)typeof(GridController).GetField (name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (Puzzle);

    /// <summary>
    /// These are the controller's own arrays, not copies, so the swaps made by Arrange change the
    /// live grid.
    /// </summary>
    static char[,] Matrix => Field<char[,]> ("matrix");

    /// <summary>
    /// Parallel to Matrix: items[r, c] is the tile that shows matrix[r, c].
    /// </summary>
    static RectTransform[,] Items => Field<RectTransform[,]> ("items");

    /// <summary>
    /// Every (row, column) pair in row-major order, taken from the flat index i. For example, in a
    /// 4-column grid, i = 6 gives (6 / 4, 6 % 4) = (1, 2).
    /// </summary>
    static (int r, int c)[] Cells => Enumerable.Range (0, Matrix.Length).Select (i => (i / Matrix.GetLength (1), i % Matrix.GetLength (1))).ToArray ();

    void ShowMenu (Action load)
    {
        load ();
        // With the two packs listed (Animals as #1, Food as #2), the menu holds three children.
        // When nothing can be listed it holds only one.
        RunUntil (() => Find ("PuzzleMenu").transform.childCount == 3, 30, "the packs");
    }

    /// <summary>Downloads the Animals pack from the menu and plays it; returns once the grid is built.</summary>
    void Play ()
    {
        ShowMenu (() => Open ("PuzzleMenu"));
        // The first tap starts the download. The label turns to PLAY once the pack's files are
        // stored.
        Tap ("PuzzleMenu/#1/action");
        RunUntil (() => TextOf ("PuzzleMenu/#1/action") == "PLAY", 30, "the download");
        // The same button now opens the WordPuzzle scene.
        Tap ("PuzzleMenu/#1/action");
        // Waits for both the scene switch and Playing, because the grid can only be read once the
        // controller has built it.
        RunUntil (() => Engine.SceneName == "WordPuzzle" && Field<GameStatus> ("gameStatus") == GameStatus.Playing, 30, "the grid");
    }

    /// <summary>A player's drag: press on a cell's tile, move a share of the way to another's, a frame, release, the slide.</summary>
    static void Drag (int r, int c, int r2, int c2, float share = 1)
    {
        // The pointer is placed on the source tile before PointerDown and moved before the frame,
        // so the controller meets the press, then the move, then the release.
        Input.mousePosition = Items [r, c].position;
        Puzzle.PointerDown ();
        // A share of 1 ends on the target tile's centre. A share of 0.5 stops halfway, which is
        // used to check that a partial drag still commits.
        Input.mousePosition = Vector3.Lerp (Items [r, c].position, Items [r2, c2].position, share);
        Engine.Frame (1 / 30f);
        Puzzle.PointerUp ();
        // A full second lets the slide finish before the positions are compared.
        Engine.Run (1);
    }

    /// <summary>Swaps cells (letters and tiles) of the live grid so these letters stand at these cells, in order.</summary>
    static void Arrange (params (int r, int c, char ch)[] wanted)
    {
        char[,] m = Matrix;
        RectTransform[,] t = Items;
        for (int k = 0; k < wanted.Length; k++) {
            var (r, c, ch) = wanted [k];
            // Each wanted cell takes its letter from a cell not fixed by an earlier entry, so
            // repeated letters or blanks come from distinct cells and no earlier placement is
            // undone. First throws if no such cell is left. The letter, its tile and the two
            // tiles' anchored positions are all swapped, so items still mirrors matrix.
            var (fr, fc) = Cells.First (p => m [p.r, p.c] == ch && !wanted.Take (k).Any (w => w.r == p.r && w.c == p.c));
            (m [r, c], m [fr, fc]) = (m [fr, fc], m [r, c]);
            (t [r, c], t [fr, fc]) = (t [fr, fc], t [r, c]);
            (t [r, c].anchoredPosition, t [fr, fc].anchoredPosition) = (t [fr, fc].anchoredPosition, t [r, c].anchoredPosition);
        }
    }

    /// <summary>The answer but its last letter along the top row, a blank after them, and under it the last letter; drags it up.</summary>
    static void SpellInTopRow (string word)
    {
        int n = word.Length;
        // For "CAT" (n = 3), this places C at (0,0), A at (0,1) and T at (1,2), with a blank at
        // (0,2) above T.
        Arrange (word.Select ((ch, i) => i < n - 1 ? (0, i, ch) : (1, i, ch)).Append ((0, n - 1, ' ')).ToArray ());
        // Sliding the last letter up into the blank completes the word along the top row.
        Drag (1, n - 1, 0, n - 1);
    }

    [Fact]
    public void TheMenuListsThePacksDownloadsOneAndShowsItsCopyWhenTheServerIsDown ()
    {
        ShowMenu (() => Open ("PuzzleMenu"));
        Assert.Equal ("Animals", TextOf ("PuzzleMenu/#1/name"));
        Assert.Equal ("Food", TextOf ("PuzzleMenu/#2/name"));
        Assert.Equal ("Download", TextOf ("PuzzleMenu/#1/action"));
        Tap ("PuzzleMenu/#1/action");
        RunUntil (() => TextOf ("PuzzleMenu/#1/action") == "PLAY", 30, "the download");
        // The download leaves one png per word of pack1 under dataPath/puzzles/pack1, and the
        // sorted file names must match exactly.
        string[] files = Directory.GetFiles (Path.Combine (dataPath, "puzzles", "pack1"));
        Assert.Equal (new[] { "CAT.png", "DOG.png", "HORSE.png", "SHEEP.png" }, files.Select (Path.GetFileName).OrderBy (f => f));
        // With the server stopped, the reloaded menu must come from the cached copy: both packs
        // still listed, progress 0/4, and PLAY for the downloaded pack.
        StopServer ();
        ShowMenu (() => Engine.LoadScene ("PuzzleMenu"));
        Assert.Equal ("Food", TextOf ("PuzzleMenu/#2/name"));
        Assert.Equal ("0/4", TextOf ("PuzzleMenu/#1/level"));
        Assert.Equal ("PLAY", TextOf ("PuzzleMenu/#1/action"));
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void PlayOpensAGridOfTheAnswerAndALetterBesideABlankSlidesIntoIt ()
    {
        Play ();
        PuzzleLevel level = PuzzleController.currentLevel;
        char[,] m = Matrix;
        // Width is the word's length plus one, capped at 6: a 3-letter word gives 4 columns and a
        // 7-letter word gives 6. Height is width + 2.
        Assert.Equal (Math.Min (6, level.word.Length + 1), m.GetLength (1));
        Assert.Equal (m.GetLength (1) + 2, m.GetLength (0));
        // Apart from blanks (' ') and rocks ('x'), the grid holds exactly the word's letters plus
        // level.others, compared as sorted sequences.
        Assert.Equal ((level.word + level.others).OrderBy (ch => ch), m.Cast<char> ().Where (ch => ch != ' ' && ch != 'x').OrderBy (ch => ch));
        Assert.Equal (level.rock, m.Cast<char> ().Count (ch => ch == 'x'));
        // Every tile except rocks shows its cell's character, including a blank's space.
        Assert.All (Cells.Where (p => m [p.r, p.c] != 'x'), p => Assert.Equal (m [p.r, p.c].ToString (), Items [p.r, p.c].GetComponentInChildren<TextMeshProUGUI> ().text));
        Assert.NotNull (Puzzle.picture.sprite);

        // Pairs every cell with every cell and takes the first letter that sits orthogonally next
        // to a blank (Manhattan distance 1).
        var (r, c, r2, c2) = Cells.SelectMany (a => Cells, (a, b) => (a.r, a.c, b.r, b.c))
            .First (p => char.IsLetter (m [p.Item1, p.Item2]) && m [p.Item1, p.Item2] != 'x' && m [p.Item3, p.Item4] == ' ' && Math.Abs (p.Item1 - p.Item3) + Math.Abs (p.Item2 - p.Item4) == 1);
        char[,] before = (char[,])m.Clone ();
        RectTransform tile = Items [r, c];
        Vector2 blankAt = Items [r2, c2].anchoredPosition;
        Drag (r, c, r2, c2);
        (before [r, c], before [r2, c2]) = (' ', before [r, c]);
        Assert.Equal (before, Matrix);
        Assert.Same (tile, Items [r2, c2]);
        Assert.Equal (blankAt, tile.anchoredPosition);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void SpellingTheAnswerInALineWinsAndTheMenuCountsItAndSkipsItNextTime ()
    {
        Play ();
        string word = PuzzleController.currentLevel.word;
        SpellInTopRow (word);
        Transform answers = Find ("WordPuzzle/answers").transform;
        // Children 1 through n of answers carry the letters, so waiting on child n (the word's
        // length) waits for the last letter.
        RunUntil (() => answers.GetChild (word.Length).GetComponentInChildren<TextMeshProUGUI> () != null, 10, "the answer's letters");
        Assert.Equal (word, string.Concat (Enumerable.Range (1, word.Length).Select (i => answers.GetChild (i).GetComponentInChildren<TextMeshProUGUI> ().text)));
        // The tiles that spelled the word in the top row are deactivated by the win.
        Assert.All (Enumerable.Range (0, word.Length), i => Assert.False (Items [0, i].gameObject.activeSelf));

        ShowMenu (() => Engine.LoadScene ("PuzzleMenu"));
        // level counts won words against the pack's four. win reads wins/losses, here one win and
        // no losses.
        Assert.Equal ("1/4", TextOf ("PuzzleMenu/#1/level"));
        Assert.Equal ("1/0", TextOf ("PuzzleMenu/#1/win"));
        Tap ("PuzzleMenu/#1/action");
        RunUntil (() => Engine.SceneName == "WordPuzzle" && Field<GameStatus> ("gameStatus") == GameStatus.Playing, 30, "the next grid");
        // The won word is gone from the pack the controller now holds, so the next grid is a
        // different word.
        Assert.DoesNotContain (word, PuzzleController.currentPack.words.Select (l => l.word));
        Assert.NotEqual (word, PuzzleController.currentLevel.word);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void BoxedInLettersAndBlanksStayADragReleasedHalfwayStillSlidesAndALetGoWithNoBlankSlidesBack ()
    {
        Play ();
        string w = PuzzleController.currentLevel.word;
        // Two letters in the top row and a third below (0,0) leave (0,0) boxed in by letters, with
        // blanks at (1,1) and (2,1).
        Arrange ((0, 0, w [0]), (0, 1, w [1]), (1, 0, w [2]), (1, 1, ' '), (2, 1, ' '));
        char[,] before = (char[,])Matrix.Clone ();
        Vector3 at = Items [0, 0].position;
        // Neither a letter dragged onto a letter nor a dragged blank moves anything, and the tile
        // stays where it was.
        Drag (0, 0, 0, 1);
        Drag (1, 1, 2, 1);
        Assert.Equal (before, Matrix);
        Assert.Equal (at, Items [0, 0].position);
        // Released halfway toward the blank at (1,1), w[1] still slides down and leaves (0,1)
        // blank.
        Drag (0, 1, 1, 1, 0.5f);
        Assert.Equal (w [1], Matrix [1, 1]);
        Assert.Equal (' ', Matrix [0, 1]);

        before = (char[,])Matrix.Clone ();
        Vector3 blankAt = Items [0, 1].position, tileAt = Items [1, 1].position;
        // (1,0) holds w[2], so the drag from (1,1) has no blank to move into. After the release
        // both tiles are back at their own positions.
        Drag (1, 1, 1, 0);
        Assert.Equal (before, Matrix);
        Assert.Equal (blankAt, Items [0, 1].position);
        Assert.Equal (tileAt, Items [1, 1].position);
        // Dragged toward one blank and then the other, the first is put back where it stood.
        Input.mousePosition = tileAt;
        Puzzle.PointerDown ();
        // A half move toward the blank above and then one toward the blank below, each followed by
        // a frame, so the release takes the later direction.
        foreach (Vector3 to in new[] { blankAt, Items [2, 1].position }) {
            Input.mousePosition = Vector3.Lerp (tileAt, to, 0.5f);
            Engine.Frame (1 / 30f);
        }
        Puzzle.PointerUp ();
        Engine.Run (1);
        Assert.Equal (w [1], Matrix [2, 1]);
        Assert.Equal (blankAt, Items [0, 1].position);
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void ANineLetterWordGetsARowPerLetterAndSpelledDownAColumnWins ()
    {
        const string word = "BUTTERFLY";
        // Builds pack9 by hand: a zero-byte png for the word and a one-word pack parsed into
        // currentPack. The grid is then built without the menu or the server.
        Directory.CreateDirectory (Path.Combine (dataPath, "puzzles", "pack9"));
        File.WriteAllBytes (Path.Combine (dataPath, "puzzles", "pack9", word + ".png"), new byte[0]);
        PuzzleController.currentPack = JsonUtility.FromJson<PuzzlePack> ("{\"id\":9,\"words\":[{\"word\":\"" + word + "\",\"time\":60}]}");
        Open ("WordPuzzle");
        RunUntil (() => Field<GameStatus> ("gameStatus") == GameStatus.Playing, 30, "the grid");
        // The formula width min(6, 10) = 6 with 2 more rows would give only 8 rows. A nine-letter
        // word instead gets nine, one per letter.
        Assert.Equal (9, Matrix.GetLength (0));
        // B to L go down column 0 in rows 0 to 7, and Y sits at (8,1) beside a blank at (8,0).
        // Sliding Y left completes the column.
        Arrange (word.Select ((ch, i) => i < 8 ? (i, 0, ch) : (8, 1, ch)).Append ((8, 0, ' ')).ToArray ());
        Drag (8, 1, 8, 0);
        // The win shows up in the progress saved under PUZZLE_LEVEL9, matching the pack id 9.
        RunUntil (() => PlayerPrefs.GetString ("PUZZLE_LEVEL9").Contains (word), 10, "the win");
        Assert.Empty (Engine.Exceptions);
    }

    [Fact]
    public void AWinAddsToThePacksProgressAndWithoutServerOrCopyTheMenuIsEmpty ()
    {
        // Seeds pack1 with three of its four words won and one loss, so DOG is the only word left
        // to play.
        PlayerPrefs.SetString ("PUZZLE_LEVEL1", "{\"wins\":[\"CAT\",\"HORSE\",\"SHEEP\"],\"loses\":[\"BIRD\"]}");
        Play ();
        Assert.Equal ("DOG", PuzzleController.currentLevel.word);
        SpellInTopRow ("DOG");
        RunUntil (() => PlayerPrefs.GetString ("PUZZLE_LEVEL1").Contains ("DOG"), 10, "the win");
        // DOG is appended after the earlier wins, and loses is left untouched.
        Assert.Equal ("{\"wins\":[\"CAT\",\"HORSE\",\"SHEEP\",\"DOG\"],\"loses\":[\"BIRD\"]}", PlayerPrefs.GetString ("PUZZLE_LEVEL1"));
        ShowMenu (() => Engine.LoadScene ("PuzzleMenu"));
        Assert.Equal ("4/4", TextOf ("PuzzleMenu/#1/level"));
        // Four of four words won, and four wins against one loss.
        Assert.Equal ("4/1", TextOf ("PuzzleMenu/#1/win"));
        // With every word won, the pack plays again, and a word won again counts once.
        Tap ("PuzzleMenu/#1/action");
        RunUntil (() => Engine.SceneName == "WordPuzzle" && Field<GameStatus> ("gameStatus") == GameStatus.Playing, 30, "a won word's grid");
        SpellInTopRow (PuzzleController.currentLevel.word);
        ShowMenu (() => Engine.LoadScene ("PuzzleMenu"));
        Assert.Equal ("4/4", TextOf ("PuzzleMenu/#1/level"));

        StopServer ();
        // With both the server and the downloaded copy gone, no pack can be listed.
        Directory.Delete (Path.Combine (dataPath, "puzzles"), true);
        Engine.LoadScene ("PuzzleMenu");
        // Uses Run here because ShowMenu would wait for three children that never appear.
        Run (1);
        Assert.Equal (1, Find ("PuzzleMenu").transform.childCount);
        Assert.Empty (Engine.Exceptions);
    }
}
