using UnityEngine;

public static class OnlineModeScene
{
    public static void Build ()
    {
    }
}
