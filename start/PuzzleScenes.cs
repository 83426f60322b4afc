using UnityEngine;

public static class PuzzleScenes
{
    public static void BuildMenu ()
    {
    }

    public static void BuildPuzzle ()
    {
    }
}
