// The puzzle scenes: the pack list (PuzzleMenu) and the sliding-letter puzzle (WordPuzzle).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class PuzzleScenes
{
    public static void BuildMenu ()
    {
        PuzzleMenu menu = Ui.Add<PuzzleMenu> (Ui.Node ("PuzzleMenu", null));
        Transform item = menu.levelItem.transform;
        Ui.Text ("name", item);
        Ui.Text ("lvtitle", item, "Level");
        Ui.Text ("level", item);
        Ui.Text ("wintitle", item, "Win/Lose");
        Ui.Text ("win", item);
        Ui.Button ("action", item, null);
    }

    public static void BuildPuzzle ()
    {
        // At the screen's centre (300, 500): a tile's position that `show` prints is the pointer's point on it.
        GameObject root = Ui.Node ("WordPuzzle", null);
        root.transform.localPosition = new Vector3 (300, 500);
        PuzzleController c = Ui.Add<PuzzleController> (root);
        Ui.Size (c.container, 600, 900);
        c.gridBg.SetActive (false);
        c.rockItem.SetActive (false);
        c.wordItem.SetActive (false);
        // FinishAnimation greys the tile's TMP letter and whitens the Text on the tile itself.
        Ui.Add<Text> (c.wordItem);
        Ui.Make<TextMeshProUGUI> ("letter", c.wordItem.transform);
        // The answer slots are laid out in a row under the grid; each shows its TMP letter after a win.
        GameObject answers = Ui.Node ("answers", root.transform, true, 600, 80);
        answers.transform.localPosition = new Vector3 (0, -500);
        answers.AddComponent<GridLayoutGroup> ().cellSize = new Vector2 (80, 80);
        c.answerItem.transform.SetParent (answers.transform, false);
        Ui.Make<TextMeshProUGUI> ("letter", c.answerItem.transform);
        c.picture.transform.localPosition = new Vector3 (0, 550);
    }
}
