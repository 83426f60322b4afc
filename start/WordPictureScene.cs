using UnityEngine;

public static class WordPictureScene
{
    public static void Build ()
    {
    }
}
