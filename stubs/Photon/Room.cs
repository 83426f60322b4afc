// Stand-in for Photon PUN's Room: the room this client is in, with its custom properties.
using ExitGames.Client.Photon;

public class Room
{
    internal Room (string name, Hashtable properties)
    {
        Name = name;
        CustomProperties.Merge (properties);
    }

    public string Name { get; }

    public Hashtable CustomProperties { get; } = new Hashtable ();

    /// <summary>Merges the properties in at once and shares them with the room.</summary>
    public void SetCustomProperties (Hashtable propertiesToSet)
    {
        CustomProperties.Merge (propertiesToSet);
        if (PhotonNetwork.room == this)
            PhotonNetwork.Share ("room", propertiesToSet);
    }
}
