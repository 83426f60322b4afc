/*
 * Turns room requests from OnlineMessageController into Photon rooms. Each public entry point
 * records the bet, the room id and a pending WaitAction. If the client is not connected, it
 * connects first and OnConnectedToMaster picks the pending action back up; otherwise it goes ahead
 * directly. Rooms are made through LoadLevel, which downloads level data and calls
 * JoinOrCreateRoom with that data as room properties. OnJoinedRoom reads those properties into
 * GameState and loads the OnlineMode scene. The action field is shared by all these steps:
 * LoadLevel uses it to choose room options and OnJoinedRoom uses it to mark local rooms.
 */
using Facebook.Unity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhotonController : Photon.MonoBehaviour
{
    /// <summary>
    /// What to do once connected, and which room kind LoadLevel makes. None means nothing is
    /// pending.
    /// </summary>
    private enum WaitAction
    {
        FakeRoom = 0,
        RandomRoom,
        JoinRoom,
        CreateRoom,
        None
    }
    public System.Action OnJoinRoomFailed;
    public System.Action OnConnectionFailed;
    public System.Action OnRandomJoinFailed;

    /// <summary>
    /// Set before connecting or loading, read when the Photon callbacks arrive, and reset to None
    /// after a join or a failed load.
    /// </summary>
    private WaitAction action = WaitAction.None;

    private static PhotonController _instance;
    public static PhotonController Instance
    {
        get { return _instance; }    
    }
    private int bet = 0;
    private string currentRoomId = string.Empty;

    private void Awake()
    {
        _instance = this;
    }

    public void Connect()
    {
        if (!PhotonNetwork.connected)
        {
            // "1.2" is passed as the PUN game version; PUN keeps clients with different version
            // strings in separate groups.
            PhotonNetwork.ConnectUsingSettings("1.2");
        }
    }

    /// <summary>
    /// Joins an existing room by name without going through LoadLevel. The level data comes from
    /// the room's properties in OnJoinedRoom.
    /// </summary>
    public void JoinRoom(string roomId)
    {
        currentRoomId = roomId;
        if (!PhotonNetwork.connected)
        {
            action = WaitAction.JoinRoom;
            PhotonNetwork.ConnectUsingSettings("1.2");
        }
        else
        {
            action = WaitAction.JoinRoom;
            PhotonNetwork.JoinRoom(currentRoomId);
        }
    }

    /// <summary>
    /// Builds a room local to this client. OnJoinedRoom later sets GameState.isFakeRoom because
    /// action is still FakeRoom at that point.
    /// </summary>
    public void CreateFakeGame(string roomId, int bet)
    {
        this.bet = bet;
        currentRoomId = roomId;
        action = WaitAction.FakeRoom;
        // Offline mode lets a room be created locally without a connection. This flag has to be
        // set before the room is made. Turning it on calls OnConnectedToMaster, which makes the
        // room; when it is on already, the room is made here.
        if (PhotonNetwork.offlineMode)
        {
            CreateRoomForFake();
        }
        PhotonNetwork.offlineMode = true;
    }

    /// <summary>
    /// Joins or creates the room named roomId rather than a random one. Offline mode is switched
    /// off first so a previous local game does not keep the client offline.
    /// </summary>
    public void CreateOrJoinRandom(string roomId, int bet)
    {
        this.bet = bet;
        currentRoomId = roomId;
        PhotonNetwork.offlineMode = false;
        if (!PhotonNetwork.connected)
        {
            action = WaitAction.RandomRoom;
            PhotonNetwork.ConnectUsingSettings("1.2");
        }
        else
        {
            CreateRoomForRandom();
        }
    }

    /// <summary>
    /// Used after an invite is accepted by the server. LoadLevel makes this room hidden.
    /// </summary>
    public void CreateRoom(string roomId, int bet)
    {
        this.bet = bet;
        currentRoomId = roomId;
        PhotonNetwork.offlineMode = false;
        if (!PhotonNetwork.connected)
        {
            action = WaitAction.CreateRoom;
            PhotonNetwork.ConnectUsingSettings("1.2");
        }
        else
        {
            CreateRoomForFriends();
        }
    }

    /// <summary>
    /// LoadLevel calls this when the level data cannot be loaded. It passes the failure on to
    /// OnJoinRoomFailed if that is set.
    /// </summary>
    private void OnPhotonJoinFailed()
    {
        if (OnJoinRoomFailed != null) OnJoinRoomFailed();
    }

    /// <summary>
    /// Each CreateRoomFor method sets action before starting LoadLevel, because LoadLevel reads
    /// action only after its download finishes.
    /// </summary>
    private void CreateRoomForFake()
    {
        action = WaitAction.FakeRoom;
        StartCoroutine(LoadLevel());
    }

    private void CreateRoomForRandom()
    {
        action = WaitAction.RandomRoom;
        StartCoroutine(LoadLevel());
    }

    private void CreateRoomForFriends()
    {
        action = WaitAction.CreateRoom;
        StartCoroutine(LoadLevel());
    }

    /// <summary>
    /// PUN callback. It resumes the action that was pending when the connection started; with None
    /// it does nothing.
    /// </summary>
    public virtual void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room. Calling: PhotonNetwork.JoinRandomRoom();");
        if (action == WaitAction.RandomRoom)
        {
            CreateRoomForRandom();
        }else if (action == WaitAction.FakeRoom)
        {
            CreateRoomForFake();
        }else if (action == WaitAction.JoinRoom)
        {
            PhotonNetwork.JoinRoom(currentRoomId);
        }else if (action == WaitAction.CreateRoom)
        {
            CreateRoomForFriends();
        }
    }

    /// <summary>
    /// PUN callback for a failed connect. The failure is passed on to OnConnectionFailed if that is
    /// set.
    /// </summary>
    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError("Cause: " + cause);
        if (OnConnectionFailed != null) OnConnectionFailed();
    }

    /// <summary>
    /// Clears single-player progress, switches to Online mode and rebuilds onlineLevel from the
    /// room properties, so the joining player gets the creator's words. The time property is stored
    /// in seconds: a Time of 1.5 becomes 90 in the room, returns as 1.5, and sets timeOnline to 90.
    /// A room this client created for an invite moves the polling status to PendingPlayer.
    /// </summary>
    public void OnJoinedRoom()
    {
        GameState.currentLevel = -1;
        GameState.currentSubWorld = -1;
        GameState.currentSubWorldName = string.Empty;
        GameState.gameMode = GameMode.Online;
        GameState.isFakeRoom = action == WaitAction.FakeRoom;
        GameState.onlineLevel = new OnlineLevel()
        {
            Words = PhotonNetwork.room.CustomProperties["answers"].ToString(),
            Word = PhotonNetwork.room.CustomProperties["word"].ToString(),
            Time = float.Parse(PhotonNetwork.room.CustomProperties["time"].ToString()) / 60f
        };
        if (action == WaitAction.CreateRoom)
        {
            OnlineMessageController.Instance.status = PlayerStatus.PendingPlayer;
        }
        GameState.timeOnline = float.Parse(PhotonNetwork.room.CustomProperties["time"].ToString());
        action = WaitAction.None;
        CUtils.LoadScene("OnlineMode", true);
    }

    /// <summary>
    /// Fetches level data, then creates or joins a room named currentRoomId with at most two
    /// players. The level data is sent as room properties so both players use the same words.
    /// If the download fails or the JSON gives null, no room is made and OnJoinRoomFailed is called.
    /// </summary>
    private IEnumerator LoadLevel()
    {
        // Requests the DataOnline service URL with no parameters.
        var www = new WWW(ClientUser.GetServiceUrl("DataOnline", null));
        yield return www;
        
        if (www.error == null)
        {
            GameState.onlineLevel = JsonUtility.FromJson<OnlineLevel>(www.text);
            // Leaves any current room before making the new one.
            if (PhotonNetwork.room != null)
            {
                PhotonNetwork.LeaveRoom();
            }

            if (GameState.onlineLevel != null)
            {
                var roomOpt = new RoomOptions() {MaxPlayers = 2};
                roomOpt.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
                roomOpt.CustomRoomProperties["answers"] = GameState.onlineLevel.Words;
                roomOpt.CustomRoomProperties["word"] = GameState.onlineLevel.Word;
                roomOpt.CustomRoomProperties["time"] = 60f * GameState.onlineLevel.Time;
                
                // RandomRoom makes a visible online room and FakeRoom makes an offline one. Any
                // other action, which in practice is CreateRoom from an invite, makes a hidden
                // online room.
                if (action == WaitAction.RandomRoom)
                {
                    PhotonNetwork.offlineMode = false;
                    roomOpt.CustomRoomProperties["bet"] = bet;
                    PhotonNetwork.JoinOrCreateRoom(currentRoomId, roomOpt, null);
                }else if (action == WaitAction.FakeRoom)
                {
                    roomOpt.CustomRoomProperties["bet"] = bet;
                    PhotonNetwork.offlineMode = true;
                    PhotonNetwork.JoinOrCreateRoom(currentRoomId, roomOpt, null);
                }else
                {
                    PhotonNetwork.offlineMode = false;
                    roomOpt.IsVisible = false;
                    roomOpt.CustomRoomProperties["bet"] = bet;
                    PhotonNetwork.JoinOrCreateRoom(currentRoomId, roomOpt, null);
                }
            }
        }
        // Checked after the branches above: a download error or a null parse resets action and
        // reports the failure.
        if (www.error != null || GameState.onlineLevel == null)
        {
            action = WaitAction.None;
            OnPhotonJoinFailed();
        }
        www.Dispose();
    }
    
}
