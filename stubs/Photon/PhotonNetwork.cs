// Stand-in for Photon PUN's PhotonNetwork: local rooms in offline mode, else a client of the relay in stubs/server (PHOTON_SERVER).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The network thread only queues what arrives; each frame the engine loop applies it and broadcasts the
/// callbacks. The queue waits while scripts made last frame have not started (a scene just loaded), and what
/// follows an OnJoinedRoom waits for the next frame, so the scene that OnJoinedRoom loads gets it.
/// </summary>
public static class PhotonNetwork
{
    const float SerializeInterval = 0.2f;
    static readonly string[] roomOps = { "enter", "exit", "player", "room", "rpc", "ser" };
    static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action> ();
    static readonly List<PhotonPlayer> others = new List<PhotonPlayer> ();
    static PhotonLink link;
    static ConnectionState state;
    static bool offline, joining, hold;
    static int masterId;
    static float serializeTimer;

    static PhotonNetwork ()
    {
        Engine.OnFrame += Frame;
    }

    public static PhotonPlayer player { get; private set; } = new PhotonPlayer (true, -1);

    /// <summary>The room this client is in; null when in none.</summary>
    public static Room room { get; private set; }

    /// <summary>Rooms are local and RPCs run locally. Switching drops any connection or room; switching on calls OnConnectedToMaster at once, as PUN does.</summary>
    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
                return;
            Close ();
            offline = value;
            player.ID = value ? 1 : -1;
            if (value)
                Engine.Broadcast ("OnConnectedToMaster");
        }
    }

    /// <summary>True while connected to the relay, and always in offline mode.</summary>
    public static bool connected
    {
        get { return offline || state == ConnectionState.Connected; }
    }

    public static ConnectionState connectionState
    {
        get { return offline ? ConnectionState.Connected : state; }
    }

    public static bool isMasterClient
    {
        get { return IsMaster (player); }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return others.ToArray (); }
    }

    /// <summary>Connects to the relay in the background: OnConnectedToMaster, or OnFailedToConnectToPhoton(cause).</summary>
    public static bool ConnectUsingSettings (string gameVersion)
    {
        offlineMode = false;
        if (state != ConnectionState.Disconnected)
            return false;
        state = ConnectionState.Connecting;
        PhotonLink l = link = new PhotonLink (Environment.GetEnvironmentVariable ("PHOTON_SERVER") ?? "127.0.0.1:5055");
        l.Open (m => inbox.Enqueue (() => {
            if (link == l)
                Receive (m);
        }));
        return true;
    }

    /// <summary>Joins an existing room: OnJoinedRoom, or OnPhotonJoinFailed when it doesn't exist or is full.</summary>
    public static bool JoinRoom (string roomName)
    {
        return Join (roomName, null, false);
    }

    /// <summary>Joins the room, or creates it with the options: OnJoinedRoom, or OnPhotonJoinFailed when it is full.</summary>
    public static bool JoinOrCreateRoom (string roomName, RoomOptions roomOptions, object typedLobby)
    {
        return Join (roomName, roomOptions ?? new RoomOptions (), true);
    }

    public static bool LeaveRoom ()
    {
        if (room != null || joining)
            Send (PhotonLink.Op ("leave"));
        room = null;
        others.Clear ();
        joining = false;
        player.ID = offline ? 1 : -1;
        return true;
    }

    /// <summary>Leaves the room and closes the connection (ends offline mode too); nothing is left queued.</summary>
    public static void Disconnect ()
    {
        offline = false;
        Close ();
    }

    /// <summary>Disconnects and forgets the local player's name and properties (between tests).</summary>
    public static void Reset ()
    {
        Disconnect ();
        player = new PhotonPlayer (true, -1);
        serializeTimer = 0;
    }

    static bool Join (string name, RoomOptions options, bool create)
    {
        if (room != null || joining || !connected)
        {
            Debug.LogError ("Can't join room " + name + (connected ? ": leave the current room first" : ": not connected"));
            return false;
        }
        if (offline)
        {
            Room r = room = new Room (name, options != null ? options.CustomRoomProperties : null);
            inbox.Enqueue (() => {
                if (room == r)
                    JoinedRoom ();
            });
            return true;
        }
        joining = true;
        JObject m = new JObject { ["op"] = "join", ["room"] = name, ["create"] = create, ["name"] = player.NickName, ["props"] = PhotonLink.ToJson (player.CustomProperties) };
        if (options != null)
        {
            m ["max"] = (int)options.MaxPlayers;
            m ["visible"] = options.IsVisible;
            m ["roomProps"] = PhotonLink.ToJson (options.CustomRoomProperties ?? new Hashtable ());
        }
        Send (m);
        return true;
    }

    static void Send (JObject m)
    {
        if (!offline && link != null)
            link.Send (m);
    }

    static void Close ()
    {
        if (link != null)
            link.Close ();
        link = null;
        state = ConnectionState.Disconnected;
        LeaveRoom ();
        Action ignored;
        while (inbox.TryDequeue (out ignored))
        {
        }
    }

    internal static bool IsMaster (PhotonPlayer p)
    {
        return offline ? p.IsLocal : room != null && p.ID == masterId;
    }

    /// <summary>Sends a property change of the local player ("player", with its name) or of the room ("room") to the room.</summary>
    internal static void Share (string op, Hashtable changes)
    {
        if (room != null || (joining && op == "player"))
            Send (new JObject { ["op"] = op, ["name"] = player.NickName, ["props"] = PhotonLink.ToJson (changes) });
    }

    /// <summary>All runs here at once and on the others through the relay; MasterClient runs here when this is the master.</summary>
    internal static void RPC (PhotonView view, string method, PhotonTargets target, object[] args)
    {
        if (room == null)
        {
            Debug.LogError ("RPC " + method + " can't be sent: not in a room");
            return;
        }
        bool here = target == PhotonTargets.All || (target == PhotonTargets.MasterClient && isMasterClient);
        if (!(target == PhotonTargets.MasterClient && here))
        {
            string to = target == PhotonTargets.MasterClient ? "MasterClient" : "Others";
            Send (new JObject { ["op"] = "rpc", ["target"] = to, ["view"] = view.viewID, ["method"] = method, ["args"] = PhotonLink.ToJson (args) });
        }
        if (here)
            view.Execute (method, args);
    }

    static void Frame ()
    {
        if (Engine.behaviours.Any (b => b.isOn && !b.started))
            return;
        hold = false;
        Action a;
        while (!hold && inbox.TryDequeue (out a))
        {
            try
            {
                a ();
            }
            catch (Exception e)
            {
                Engine.Report (e);
            }
        }
        serializeTimer += Time.deltaTime;
        if (serializeTimer < SerializeInterval)
            return;
        serializeTimer = 0;
        if (offline || room == null || !isMasterClient || others.Count == 0)
            return;
        foreach (PhotonView v in PhotonView.Active ())
        {
            object[] data = v.Serialize (null);
            if (data.Length > 0)
                Send (new JObject { ["op"] = "ser", ["view"] = v.viewID, ["data"] = PhotonLink.ToJson (data) });
        }
    }

    static void JoinedRoom ()
    {
        hold = true;
        Engine.Broadcast ("OnJoinedRoom");
    }

    static void Receive (JObject m)
    {
        string op = (string)m ["op"];
        if (room == null && roomOps.Contains (op))
            return;
        PhotonPlayer p = m ["id"] == null ? null : others.FirstOrDefault (o => o.ID == (int)m ["id"]);
        PhotonView view = m ["view"] == null ? null : PhotonView.Find ((int)m ["view"]);
        switch (op)
        {
            case "connected":
                state = ConnectionState.Connected;
                Engine.Broadcast ("OnConnectedToMaster");
                break;
            case "failed":
                Close ();
                Engine.Broadcast ("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                break;
            case "lost":
                Close ();
                Engine.Broadcast ("OnConnectionFail", DisconnectCause.DisconnectByServerLogic);
                Engine.Broadcast ("OnDisconnectedFromPhoton");
                break;
            case "joined":
                if (!joining)
                    break;
                joining = false;
                room = new Room ((string)m ["room"], (Hashtable)PhotonLink.FromJson (m ["props"]));
                player.ID = (int)m ["actor"];
                masterId = (int)m ["master"];
                others.AddRange (m ["players"].Select (PhotonPlayer.FromJson));
                JoinedRoom ();
                break;
            case "joinfail":
                joining = false;
                Debug.Log ("Join failed: " + m ["message"]);
                Engine.Broadcast ("OnPhotonJoinFailed");
                break;
            case "enter":
                p = PhotonPlayer.FromJson (m ["player"]);
                others.Add (p);
                Engine.Broadcast ("OnPhotonPlayerConnected", p);
                break;
            case "exit":
                masterId = (int)m ["master"];
                if (others.Remove (p))
                    Engine.Broadcast ("OnPhotonPlayerDisconnected", p);
                break;
            case "player":
                if (p != null)
                    p.Update (m);
                break;
            case "room":
                room.CustomProperties.Merge ((Hashtable)PhotonLink.FromJson (m ["props"]));
                break;
            case "rpc":
                if (view != null)
                    view.Execute ((string)m ["method"], (object[])PhotonLink.FromJson (m ["args"]));
                else
                    Debug.Log ("Photon: RPC " + m ["method"] + " for view " + m ["view"] + ", which isn't here");
                break;
            case "ser":
                if (view != null)
                    view.Serialize ((object[])PhotonLink.FromJson (m ["data"]));
                break;
        }
    }
}
