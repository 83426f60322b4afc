// Stand-in for Photon PUN's PhotonPlayer: a player's number, name and custom properties.
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;

public class PhotonPlayer
{
    string nickName = string.Empty;

    internal PhotonPlayer (bool isLocal, int id)
    {
        IsLocal = isLocal;
        ID = id;
    }

    public int ID { get; internal set; }

    public bool IsLocal { get; }

    public bool IsMasterClient
    {
        get { return PhotonNetwork.IsMaster (this); }
    }

    public string NickName
    {
        get { return nickName; }
        set
        {
            nickName = value ?? string.Empty;
            if (IsLocal)
                PhotonNetwork.Share ("player", new Hashtable ());
        }
    }

    public Hashtable CustomProperties { get; } = new Hashtable ();

    /// <summary>Merges the properties in at once; the local player's are shared with the room (now or on joining).</summary>
    public void SetCustomProperties (Hashtable propertiesToSet)
    {
        CustomProperties.Merge (propertiesToSet);
        if (IsLocal)
            PhotonNetwork.Share ("player", propertiesToSet);
    }

    /// <summary>Takes in a player as the relay describes one: {id, name, props}.</summary>
    internal static PhotonPlayer FromJson (JToken p)
    {
        PhotonPlayer player = new PhotonPlayer (false, (int)p ["id"]);
        player.Update (p);
        return player;
    }

    internal void Update (JToken p)
    {
        if (p ["name"] != null)
            nickName = (string)p ["name"] ?? string.Empty;
        if (p ["props"] is JObject)
            CustomProperties.Merge ((Hashtable)PhotonLink.FromJson (p ["props"]));
    }
}
