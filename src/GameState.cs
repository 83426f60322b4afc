/// <summary>
/// This class contains the game state and score.
/// Think of this as the "scratchpad" for the currect game.
/// </summary>
public class GameState
{
    /// <summary>
    /// Static fields keep their values across scene loads and reset only when the app restarts.
    /// </summary>
    public static int currentWorld;
    public static int currentSubWorld;
    public static int currentLevel;

    public static string currentSubWorldName = "Subworld name";

    public static GameMode gameMode;
    public static OnlineLevel onlineLevel;

    public static int unlockedWorld = -1;
    public static int unlockedSubWorld = -1;
    public static int unlockedLevel = -1;

    public static float timeOnline = 3;

    public static string nextScene = string.Empty;

    public static PlayOnlineInfo fakeRoom;
    public static bool isFakeRoom = false;

    public const int ONLINE_BET = 5;

    public static BonusPack bonusPack;
}
