// The OnlineMode scene: MultiplayerController (with its PhotonView and RewardedButton), its wait, finished and
// disconnect panels, timer and progress, the two Players, and the Pan (tapping it releases the word) with its TextPreview.
using UnityEngine;
using UnityEngine.UI;

public static class OnlineModeScene
{
    /// <summary>
    /// Builds the scene in code under one 720 by 1280 root: every controller field is assigned by
    /// hand and the Replay, GoBack, video and close buttons call the controller's own methods;
    /// Ui.Fill (c) comes last, once all of that is in place.
    /// </summary>
    public static void Build ()
    {
        GameObject root = Ui.Node ("OnlineMode", null, true, 720, 1280);
        Transform t = root.transform;
        // The PhotonView and RewardedButton share the controller's GameObject, so GetComponent on
        // the controller reaches them.
        MultiplayerController c = root.AddComponent<MultiplayerController> ();
        root.AddComponent<PhotonView> ();
        root.AddComponent<RewardedButton> ();

        // The players mirror each other at x = -180 and x = 180, both at height 200.
        c.myPlayer = Ui.Make<Player> ("myPlayer", t);
        c.myPlayer.transform.localPosition = new Vector3 (-180, 200);
        c.otherPlayer = Ui.Make<Player> ("otherPlayer", t);
        c.otherPlayer.transform.localPosition = new Vector3 (180, 200);

        DailyChallengeScene.MakePan (t);

        c.panelWait = Ui.Node ("panelWait", t);
        c.waitText = Ui.Text ("waitText", c.panelWait.transform);

        c.panelFinished = Ui.Node ("panelFinished", t, false);
        Transform f = c.panelFinished.transform;
        c.cupObject = Ui.Node ("cupObject", f);
        c.winerTitle = Ui.Node ("winerTitle", f);
        // The WINNER label is a child of winerTitle, so hiding winerTitle hides the label too.
        Ui.Text ("title", c.winerTitle.transform, "WINNER");
        c.winnerAvatar = Ui.Make<Image> ("winnerAvatar", f);
        c.winnerName = Ui.Text ("winnerName", f);
        c.winnerScore = Ui.Text ("winnerScore", f);
        c.winnerRuby = Ui.Text ("winnerRuby", f);
        c.loserTitleText = Ui.Text ("loserTitleText", f);
        c.loserAvatar = Ui.Make<Image> ("loserAvatar", f);
        c.loserName = Ui.Text ("loserName", f);
        c.loserScore = Ui.Text ("loserScore", f);
        // Only the Replay and video buttons keep their GameObject in a field; GoBack's button is
        // never stored.
        c.replayButton = Ui.Button ("Replay", f, c.Replay).gameObject;
        c.replayWin = Ui.Node ("replayWin", f, false);
        c.replayLose = Ui.Node ("replayLose", f, false);
        Ui.Button ("GoBack", f, c.GoBack);
        c.rewardButton = Ui.Button ("OnVideoClick", f, c.OnVideoClick).gameObject;

        c.panelDisconnect = Ui.Node ("panelDisconnect", t, false);
        c.leavePlayer = Ui.Text ("leavePlayer", c.panelDisconnect.transform);
        Button close = Ui.Button ("OnCloseDisconnect", c.panelDisconnect.transform, c.OnCloseDisconnect);
        // The close button's label is found among its children and set to OK.
        c.disconnectButtonText = close.GetComponentInChildren<Text> ();
        c.disconnectButtonText.text = "OK";

        c.progress = Ui.Node ("progress", t, true, 600, 20);
        c.progress.transform.localPosition = new Vector3 (0, 560);
        Ui.Fill (c);
    }
}
