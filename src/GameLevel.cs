using UnityEngine;

/// <summary>
/// Each Level has to have its own scene. That's because scene is the way
/// Unity saves levels with all the puzzle tiles. There will be multiple
/// scenes used for a single GameLevel. For that purpose it's better
/// to make an empty hierarchy of Levels in the project, so that each
/// real Level has to "copy" that hierarchy and set lettersForNextLevel
/// to that "next" hierarchy.
/// </summary>
[System.Serializable]
public class GameLevel : ScriptableObject
{
    /// <summary>
    /// Asset fields are serialized by name; renaming one loses its value in existing level assets.
    /// </summary>
    public string word;

    /// <summary>
    /// Letters that are used in the words.
    /// </summary>
    public string answers;

    /// <summary>
    /// More words of different lengths that can be made with the letters from answers.
    /// </summary>
    public string validWords;
}
