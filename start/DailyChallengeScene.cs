using UnityEngine;

public static class DailyChallengeScene
{
    public static void Build ()
    {
    }
}
