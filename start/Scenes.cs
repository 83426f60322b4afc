// The scene setups, registered by name, and the opening of the first scene.
using UnityEngine;

public static class Scenes
{
    public static void Register ()
    {
        Engine.RegisterScene ("Home", HomeScene.Build);
        Engine.RegisterScene ("OnlineMode", OnlineModeScene.Build);
        Engine.RegisterScene ("DailyChallenge", DailyChallengeScene.Build);
        Engine.RegisterScene ("WordPicture", WordPictureScene.Build);
        Engine.RegisterScene ("PuzzleMenu", PuzzleScenes.BuildMenu);
        Engine.RegisterScene ("WordPuzzle", PuzzleScenes.BuildPuzzle);
        Engine.RegisterScene ("SwapWord", BonusScenes.BuildSwapWord);
        Engine.RegisterScene ("WordCompound", BonusScenes.BuildWordCompound);
        Engine.RegisterScene ("WordMatch", BonusScenes.BuildWordMatch);
        Engine.RegisterScene ("SelectLevel", SelectLevelScene.Build);
    }

    /// <summary>Makes the kept objects, then loads the first scene.</summary>
    public static void Open (string scene)
    {
        Register ();
        Engine.Build (KeptObjects.Build);
        Engine.LoadScene (scene);
    }
}
