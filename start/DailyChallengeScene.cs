// The DailyChallenge scene: DailyChallengeController with its panels and texts, the Pan (tapping it releases the
// word) with its TextPreview, and the mascot PlayerAvatar.
using UnityEngine;
using UnityEngine.UI;

public static class DailyChallengeScene
{
    /// <summary>The Pan (tapping it releases the word) and its TextPreview, as the word games have them.</summary>
    public static void MakePan (Transform t)
    {
        Pan pan = Ui.Node ("Pan", t, true, 400, 400).AddComponent<Pan> ();
        pan.transform.localPosition = new Vector3 (0, -350);
        pan.textPreview = Ui.Make<TextPreview> ("textPreview", t);
        pan.textPreview.transform.localPosition = new Vector3 (0, -100);
        Ui.Click (pan.gameObject, pan.OnPointerUp);
    }

    public static void Build ()
    {
        GameObject root = Ui.Node ("DailyChallenge", null, true, 720, 1280);
        Transform t = root.transform;

        // The Pan is made first, so it is awake before the controller's first task loads into it.
        MakePan (t);

        DailyChallengeController c = root.AddComponent<DailyChallengeController> ();
        c.taskPanel = Ui.Node ("taskPanel", t, false);
        Button home = Ui.Button ("HomeButton", c.taskPanel.transform, c.HomeButton);
        Button next = Ui.Button ("ContinueButton", c.taskPanel.transform, c.ContinueButton);
        // Continue waits for the server to accept the finished task.
        next.enabled = false;
        c.homeButton = (RectTransform)home.transform;
        c.contiueButton = (RectTransform)next.transform;
        c.homeButton.anchoredPosition = new Vector2 (-120, -200);
        c.contiueButton.anchoredPosition = new Vector2 (120, -200);
        c.progress = new Image[5];
        for (int i = 0; i < 5; i++) {
            c.progress [i] = Ui.Make<Image> ("progress" + i, c.taskPanel.transform);
            c.progress [i].color = Color.gray;
        }
        c.progressValue = new GameObject[3];
        for (int i = 0; i < 3; i++)
            c.progressValue [i] = Ui.Node ("progressValue" + i, t);
        c.instructionText = Ui.Text ("instructionText", t).gameObject;
        c.instructionText.SetActive (false);
        Ui.Fill (c);
        Ui.Button ("RetryButtonClick", c.disconnectPanel.transform, c.RetryButtonClick);
        // Rows of instructions and found words, one under another.
        Ui.Size (c.wordRegion, 600, 400).localPosition = new Vector3 (0, 400);
        c.wordRegion.gameObject.AddComponent<GridLayoutGroup> ().cellSize = new Vector2 (600, 80);

        PlayerAvatar avatar = Ui.Make<PlayerAvatar> ("PlayerAvatar", t);
        avatar.transform.localPosition = new Vector3 (-250, 500);
        avatar.eatingPoint.transform.localPosition = new Vector3 (0, 60);
        avatar.avatar.AnimationName = "Idle New";
    }
}
