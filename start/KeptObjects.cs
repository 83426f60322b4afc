// The objects kept across scenes, made once before the first scene, with the prefabs that the game clones.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates the persistent singletons and the prefab assets in code, filling each component's fields
/// before any scene uses them.
/// </summary>
public static class KeptObjects
{
    public static void Build ()
    {
        OnlineMessageController messages = Kept<OnlineMessageController> ();
        // Six blank entries, avatar0 to avatar5, are added to the online message controller's
        // avatars.
        for (int i = 0; i < 6; i++)
            messages.avatars.Add (Ui.Blank ("avatar" + i));
        Kept<PhotonController> ();
        Kept<FacebookController> ();
        // This order must match DialogType, because DialogController indexes the array by the
        // enum's number: Shop is 0 and DailyChallenge is 4.
        Kept<DialogController> ().baseDialogs = new Dialog[] { Shop (), InviteRequest (), InvitePlay (), RequestStatus (), DailyChallenge () };

        Toast toast = Root ("Toast").AddComponent<Toast> ();
        toast.panel = Ui.Node ("panel", toast.transform);
        toast.messageText = Ui.Text ("messageText", toast.panel.transform);

        Sound sound = Kept<Sound> ();
        sound.buttonClips = Clips ("Default");
        // The clip names follow the Sound.Others order here and the Music.Type order below,
        // because both classes index their arrays by enum number.
        sound.otherClips = Clips ("Match", "NewWord", "Win", "Lose", "ItemAppear");
        Music music = Kept<Music> ();
        music.musicClips = Clips ("Main", "Menu");

        MonoUtils utils = Root ("MonoUtils").AddComponent<MonoUtils> ();
        utils.letter = Prefab<Button> ("letter").gameObject;
        Ui.Text ("letter", utils.letter.transform);
        utils.cell = Prefab<Cell> ("cell");
        // The cell prefab's letter starts hidden, so every cloned cell keeps its letter hidden
        // until Cell.ShowText runs.
        utils.cell.letterText.gameObject.SetActive (false);
        utils.lineWord = Prefab<LineWord> ("lineWord");
        utils.levelButton = Prefab<Button> ("levelButton").gameObject;
        Ui.Text ("level", utils.levelButton.transform);
        Ui.Fill (utils);
    }

    static GameObject Root (string name)
    {
        GameObject go = Ui.Node (name, null);
        // DontDestroyOnLoad keeps these roots alive across scene loads.
        Object.DontDestroyOnLoad (go);
        return go;
    }

    static T Kept<T> () where T : Component
    {
        return Ui.Add<T> (Root (typeof(T).Name));
    }

    static GameObject Asset (string name)
    {
        return Engine.MakeAsset (Ui.Node (name, null));
    }

    public static T Prefab<T> (string name) where T : Component
    {
        return Ui.Add<T> (Asset (name));
    }

    static AudioClip[] Clips (params string[] names)
    {
        // Each clip is a new AudioClip with only its name set.
        return System.Array.ConvertAll (names, n => new AudioClip { name = n });
    }

    static Dialog Shop ()
    {
        Dialog d = Prefab<Dialog> ("Shop");
        Ui.Text ("title", d.transform, "Shop");
        Ui.Button ("Close", d.transform, d.Close);
        return d;
    }

    static Dialog InviteRequest ()
    {
        InviteRequestDialog d = Prefab<InviteRequestDialog> ("InviteRequestDialog");
        d.buttons = new[] {
            Ui.Button ("OnBetClick", d.transform, d.OnBetClick).gameObject,
            Ui.Button ("OnSend", d.transform, d.OnSend).gameObject,
            Ui.Button ("OnCancel", d.transform, d.OnCancel).gameObject
        };
        // One button per bet amount, named Bet5 through Bet50, each calling OnBetItemClick with
        // its amount.
        foreach (int bet in new[] { 5, 10, 20, 50 })
            Ui.Button<int> ("Bet" + bet, d.panelBet.transform, d.OnBetItemClick, bet);
        return d;
    }

    static Dialog InvitePlay ()
    {
        InvitePlayDialog d = Prefab<InvitePlayDialog> ("InvitePlayDialog");
        d.buttons = new[] { Ui.Button ("OnAccept", d.transform, d.OnAccept).gameObject, Ui.Button ("OnReject", d.transform, d.OnReject).gameObject };
        return d;
    }

    static Dialog RequestStatus ()
    {
        RequestStatusDialog d = Prefab<RequestStatusDialog> ("RequestStatusDialog");
        Ui.Button ("CloseClick", d.transform, d.CloseClick);
        return d;
    }

    static Dialog DailyChallenge ()
    {
        DailyChallengeDialog d = Prefab<DailyChallengeDialog> ("DailyChallengeDialog");
        GameObject days = Ui.Node ("days", d.transform, true, 7 * 62, 6 * 62);
        d.item = Ui.Node ("item", days.transform, false, 60, 60);
        d.item.AddComponent<Image> ();
        Ui.Text ("day", d.item.transform);
        for (int i = 1; i <= 3; i++)
            Ui.Node ("Star" + i, d.item.transform, false).AddComponent<Image> ();
        // Each button is named after its handler's method name, for example MoveLeft or Close.
        foreach (var action in new UnityEngine.Events.UnityAction[] { d.MoveLeft, d.MoveRight, d.OnPlayClick, d.Close })
            Ui.Button (action.Method.Name, d.transform, action);
        return d;
    }
}
