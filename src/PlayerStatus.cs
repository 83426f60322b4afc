/// <summary>
/// A player's availability, from available or busy through pending to playing.
/// </summary>
public enum PlayerStatus
{
    Available,
    Busy,
    Offline,
    PendingRoom,
    PendingPlayer,
    Playing
}
