// Stand-in for Photon PUN's RoomOptions: what a room is created with.
using ExitGames.Client.Photon;

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public Hashtable CustomRoomProperties;
}
