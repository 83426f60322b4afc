/// <summary>
/// Where play takes place: at home, in a challenge, or online.
/// </summary>
public enum GameMode
{
    Home,
    Challenge,
    Online
}
