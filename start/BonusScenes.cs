using UnityEngine;

public static class BonusScenes
{
    public static void BuildSwapWord ()
    {
    }

    public static void BuildWordCompound ()
    {
    }

    public static void BuildWordMatch ()
    {
    }
}
