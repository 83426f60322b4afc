// The WordPicture scene: the daily word-picture game (pictures, letter slots, keys, hint, win and completed windows).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class WordPictureScene
{
    public static void Build ()
    {
        WordPictureController c = Ui.Node ("WordPicture", null, true, 720, 1280).AddComponent<WordPictureController> ();
        Transform root = c.transform;
        // The templates' parents are where the clones go.
        c.sourceItem = Ui.Node ("sourceItem", Ui.Node ("sources", root).transform, false);
        Ui.Make<Image> ("picture", Ui.Node ("frame", c.sourceItem.transform).transform);
        c.letterItem = Item ("letterItem", "letters", root);
        c.keyBoardItem = Item ("keyBoardItem", "keyboard", root);
        c.keyBoardItem.transform.parent.localPosition = new Vector3 (0, -400);
        c.hintButton = Ui.Button ("ShowHintWindow", root, c.ShowHintWindow).gameObject;

        c.hintWindow = Ui.Panel ("hintWindow", root);
        Transform hint = c.hintWindow.transform.GetChild (0);
        c.hintRuby = Ui.Text ("hintRuby", hint);
        Ui.Button ("ShowHint", hint, c.ShowHint);
        Ui.Button ("CloseHint", hint, c.CloseHint);

        c.winWindow = Ui.Panel ("winWindow", root);
        Transform win = c.winWindow.transform.GetChild (0);
        c.scoreLevel = Ui.Text ("scoreLevel", win);
        c.scoreAll = Ui.Text ("scoreAll", win);
        Ui.Button ("NextLevel", win, c.NextLevel);

        c.completedPanel = Ui.Panel ("completedPanel", root);
        Transform completed = c.completedPanel.transform.GetChild (0);
        c.sentence = Ui.Text ("sentence", completed);
        c.slideShow = Ui.Make<Image> ("slideShow", completed);
        Ui.Button ("GoHome", completed, c.GoHome);

        c.hand = Ui.Node ("hand", root, false);
        Ui.Text ("text", c.hand.transform);
        Ui.Button ("GoHome", root, c.GoHome);
    }

    /// <summary>An inactive template (Button, Image, TMP text) in its own container; the slot template's size is the slot size.</summary>
    static GameObject Item (string name, string parent, Transform root)
    {
        Button b = Ui.Make<Button> (name, Ui.Node (parent, root).transform, false);
        Ui.Size (b, 80, 80);
        Ui.Make<TextMeshProUGUI> ("text", b.transform);
        return b.gameObject;
    }
}
