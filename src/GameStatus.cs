/// <summary>
/// A game's stages: initialising, playing, then finished.
/// </summary>
public enum GameStatus
{
    Init,
    Playing,
    Finished
}
