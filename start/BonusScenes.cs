// The bonus scenes SwapWord, WordCompound and WordMatch; each first loads the bonus pack, as the menu (not in the code) would.
using System.Collections;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class BonusScenes
{
    /// <summary>Runs ClientUser.LoadBonusLevel to its end (it yields only a WWW) and sets the scene that follows.</summary>
    static void LoadPack ()
    {
        GameState.nextScene = "Home";
        IEnumerator load = ClientUser.LoadBonusLevel (false);
        while (load.MoveNext ())
        {
            while (!((WWW)load.Current).isDone)
                Thread.Sleep (1);
        }
    }

    static T Root<T> (string name) where T : Component
    {
        return Ui.Node (name, null, true, 720, 1280).AddComponent<T> ();
    }

    public static void BuildSwapWord ()
    {
        LoadPack ();
        SwapWordController c = Root<SwapWordController> ("SwapWord");
        Transform root = c.transform;
        // The grid is centred on the container; the cells fill 95% of its width.
        c.container = (RectTransform)Ui.Node ("container", root, true, 600, 400).transform;
        c.gridBg = Ui.Node ("gridBg", root, false);
        c.wordItem = Ui.Node ("wordItem", root, false);
        Ui.Make<TextMeshProUGUI> ("text", c.wordItem.transform);
        c.rockItem = Ui.Node ("rockItem", root, false);
        c.winPanel = Ui.Node ("winPanel", root, false);
        c.totalScoreText = Ui.Text ("totalScoreText", c.winPanel.transform);
        c.totalRubyText = Ui.Text ("totalRubyText", c.winPanel.transform);
        Ui.Button ("NextGame", c.winPanel.transform, c.NextGame);
        Ui.Button ("GoHome", c.winPanel.transform, c.GoHome);
        Ui.Fill (c);
    }

    public static void BuildWordCompound ()
    {
        LoadPack ();
        WordCompoundController c = Root<WordCompoundController> ("WordCompound");
        Transform root = c.transform;
        c.container = (RectTransform)Ui.Node ("container", root, true, 600, 1000).transform;
        // Slot template: child 0 the answer, child 1 the holder of the two tiles; the slots are placed around it by its size.
        c.destItem = Ui.Node ("destItem", Ui.Node ("slots", c.container).transform, false, 240, 100);
        ((RectTransform)c.destItem.transform).anchoredPosition = new Vector2 (0, 250);
        Ui.Text ("answer", c.destItem.transform).gameObject.SetActive (false);
        Transform holder = Ui.Node ("holder", c.destItem.transform).transform;
        for (int i = 0; i < 2; i++)
            Ui.Make<Image> ("place" + i, holder).transform.localPosition = new Vector3 (120 * i - 60, 0);
        // Tile template: child 0 / child 0 is the picture; the tiles are laid out four a row below the slots.
        GameObject tiles = Ui.Node ("tiles", c.container, true, 400, 0);
        tiles.transform.localPosition = new Vector3 (0, -100);
        tiles.AddComponent<GridLayoutGroup> ();
        tiles.AddComponent<ContentSizeFitter> ();
        c.srcItem = Ui.Node ("srcItem", tiles.transform, false);
        Ui.Make<Image> ("picture", Ui.Node ("frame", c.srcItem.transform).transform);

        c.winPanel = Ui.Panel ("winPanel", root);
        Ui.Button ("OnContinueLevel_Click", c.winPanel.transform, c.OnContinueLevel_Click);
        Ui.Button ("OnHome_Click", c.winPanel.transform, c.OnHome_Click);
        c.losePanel = Ui.Panel ("losePanel", root);
        c.losePanel.AddComponent<RewardedButton> ();
        Ui.Button ("OnRetry_Click", c.losePanel.transform, c.OnRetry_Click);
        Ui.Button ("OnHome_Click", c.losePanel.transform, c.OnHome_Click);
        c.howToPlay = Ui.Node ("howToPlay", root, false);
        Ui.Button ("OnCloseHowToPlay", c.howToPlay.transform, c.OnCloseHowToPlay);
        Ui.Fill (c);
    }

    public static void BuildWordMatch ()
    {
        LoadPack ();
        WordMatchController c = Root<WordMatchController> ("WordMatch");
        c.container = (RectTransform)Ui.Node ("container", c.transform, true, 600, 800).transform;
        // Word i (left) and picture i (right) are blocks in the container, each with its point "match{i}a" / "match{i}b" on the inner edge.
        c.wordText = new Text[2];
        c.wordPoint = new RectTransform[2];
        c.pictures = new Image[2];
        c.picturePoint = new RectTransform[2];
        for (int i = 0; i < 2; i++)
        {
            Transform word = Ui.Node ("word" + i, c.container, true, 200, 100).transform;
            word.localPosition = new Vector3 (-200, 150 - 200 * i);
            c.wordText [i] = Ui.Text ("text", word);
            c.wordPoint [i] = Point ("match" + i + "a", word, 100);
            Transform picture = Ui.Node ("picture" + i, c.container, true, 150, 150).transform;
            picture.localPosition = new Vector3 (200, 150 - 200 * i);
            c.pictures [i] = Ui.Make<Image> ("image", picture);
            c.picturePoint [i] = Point ("match" + i + "b", picture, -75);
        }
        c.line = Ui.Make<Image> ("line", c.container, false).gameObject;
        c.colors = new[] { Color.red, Color.yellow };
    }

    static RectTransform Point (string name, Transform block, float x)
    {
        RectTransform point = (RectTransform)Ui.Node (name, block, true, 20, 20).transform;
        point.localPosition = new Vector3 (x, 0);
        return point;
    }
}
