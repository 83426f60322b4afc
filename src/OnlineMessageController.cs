/*
 * Polls a server for friend presence and incoming play requests, and sends invitations, accept or
 * refuse replies, matchmaking requests and scores, each as a coroutine around
 * ClientUser.PostService. Update runs a timer: when remainTime reaches zero it starts StartUpdate,
 * which posts the current status to CheckStatus, acts on the reply, and then sets remainTime back
 * to timeToUpdate. The status field is shared state: SendInviteWait sets PendingRoom,
 * PhotonController sets PendingPlayer after joining a room it created for an invite, and
 * StartUpdate reads status to decide which parts of the reply to use. The invite, accept and
 * matchmaking flows raise OnJoiningToRoom when they succeed and pass a room id to
 * PhotonController. Polling only runs once isAllowUpdate is true, and friend ids only go out after
 * SetFriends has supplied a non-empty list.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Play request read from the CheckStatus reply. StartUpdate treats a null, empty or whitespace
/// playerId as meaning there is no request.
/// </summary>
[System.Serializable]
public class ClientRequest
{
    public string playerId = string.Empty;
    public int bet;
    public string msg;
}

/// <summary>
/// Presence and stats for one user in the CheckStatus reply. TopWorldList matches FBId against its
/// list items.
/// </summary>
[System.Serializable]
public class PlayerInfo
{
    public string FBId;
    public int Win;
    public int Lose;
    public int Score;
    public int Ruby;
    public bool IsOnline;
}

/// <summary>
/// Shape of the whole CheckStatus JSON as parsed by JsonUtility. Which fields StartUpdate reads
/// depends on the current status.
/// </summary>
[System.Serializable]
public class ClientMessage{
    public List<PlayerInfo> Users;
    public ClientRequest Request;
    public RequestResult RequestResult;
}

/// <summary>
/// Reply from PlayOnline. A RoomType of 0 or less means failure, 2 means the room is kept in
/// GameState.fakeRoom and made by CreateFakeGame, and any other positive value goes to
/// CreateOrJoinRandom.
/// </summary>
[System.Serializable]
public class PlayOnlineInfo
{
    public int RoomType;
    public string RoomId;
    public string OtherId;
    public string OtherFbId;
    public User User;
}

public class OnlineMessageController : MonoBehaviour
{
    /// <summary>
    /// Seconds left until the next poll. It starts at 0, so the first allowed Update starts a poll
    /// at once.
    /// </summary>
    private float remainTime = 0;
    /// <summary>
    /// True while a CheckStatus request is in flight. Update uses it together with timeOut.
    /// </summary>
    private bool isUpdating = false;
    public PlayerStatus status = PlayerStatus.Available;
    /// <summary>
    /// Delay in seconds between the end of one poll and the start of the next.
    /// </summary>
    public float timeToUpdate = 4f;
    public System.Action OnUpdateFriendStatus;
    public System.Action OnRequestRefused;
    public System.Action OnJoiningToRoom;
    public List<Sprite> avatars = new List<Sprite>();
    
    /// <summary>
    /// Last Users list taken from CheckStatus. It stays null until a reply carries one.
    /// </summary>
    private List<PlayerInfo> users = null;
    private string currentRoomId = string.Empty;
    public bool isAllowUpdate = false;
    /// <summary>
    /// Set when the invite dialog opens, so later polls do not open a second one. This class only
    /// ever sets it to true.
    /// </summary>
    public bool isShowingRequest = false;

    /// <summary>
    /// Assigned in Awake, so Instance returns null before that point.
    /// </summary>
    private static OnlineMessageController _instance;

    public static OnlineMessageController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Ids sent to CheckStatus as one comma-joined "friendids" value. A null or empty list sends
    /// none.
    /// </summary>
    List<string> friends = null;
    /// <summary>
    /// Seconds the current poll has been in flight. Update resets it on every frame where it does
    /// not return early.
    /// </summary>
    private float timeOut = 0;
    private bool isFriends = false;
    /// <summary>
    /// Bet saved by SendInviteWait for the CreateRoom call made after the server accepts.
    /// </summary>
    private int bet = 0;
    /// <summary>
    /// Handle to the running PlayOnline request, kept so CancelPlayOnline can stop it. It is set
    /// back to null when the request finishes.
    /// </summary>
    private IEnumerator playOnlineCoroutine;
    private ClientMessage msg;

    public List<PlayerInfo> GetUserInfos()
    {
        return users;
    }
    
    private void Awake()
    {
        _instance = this;
    }

    public void SetFriends(List<string> friends, bool isFriends)
    {
        this.isFriends = isFriends;
        this.friends = friends;
    }

    /// <summary>
    /// While a poll is in flight, Update waits up to 20 seconds and then starts another poll even
    /// if the first never returned. Otherwise it counts down remainTime. With timeToUpdate at 4, a
    /// poll that ends sets remainTime to 4, and the next poll starts about 4 seconds of frames
    /// later.
    /// </summary>
    private void Update()
    {
        if (!isAllowUpdate) return;

        if (isUpdating)
        {
            timeOut += Time.deltaTime;
            if (timeOut < 20) return;
        }
        timeOut = 0;

        if (remainTime <= 0)
        {
            StartCoroutine(StartUpdate());
        }
        else
        {
            remainTime -= Time.deltaTime;
        }
    }

	/// <summary>
	/// Picks a host for the download coroutine: the image if it is active, else c if its object is
	/// active in the hierarchy, else this controller. A coroutine stops when its host object is
	/// deactivated.
	/// </summary>
	public void GetImage(MonoBehaviour c, Image img, int id, bool isLarge = false){
        if (img.IsActive())
        {
            img.StartCoroutine(GetImage(id, img, isLarge));
        }else if (c != null && c.gameObject.activeInHierarchy)
        {
            c.StartCoroutine(GetImage(id, img, isLarge));
        }
        else
        {
            StartCoroutine(GetImage(id, img, isLarge));
        }
        
    }
    
    /// <summary>
    /// Waits for the request from ClientUser.GetAvatar. If it succeeds, it sets a sprite covering
    /// the whole texture with its pivot at the bottom-left corner. It skips this when the texture
    /// or image is gone, and any exception from Sprite.Create is dropped.
    /// </summary>
    private IEnumerator GetImage(int id, Image img, bool isLarge = false)
    {
        var www = ClientUser.GetAvatar(id, img, isLarge);
        yield return www;
        
        // A null or empty error string counts as success.
        if (www.error == null || www.error.Length == 0)
        {
            if (www.texture != null && img != null && img.gameObject != null)
            {
                try
                {
                    img.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height),
                        new Vector2(0.0f, 0.0f));
                }
                catch
                {
                    
                }
            }
        }
    }

    public void AcceptStatus(string playerId, bool isAccepted, System.Action OnSendOK, System.Action OnSendFailed)
    {
        StartCoroutine(SendAcceptStatus(playerId, isAccepted, OnSendOK, OnSendFailed));
    }

    public void SendInvitePlay(string toId, string msg, int bet, System.Action OnSendOK, System.Action OnSendFailed)
    {
        StartCoroutine(SendInviteWait(toId, msg, bet, OnSendOK, OnSendFailed));
    }

    /// <summary>
    /// Stopping the stored coroutine means its OnSendOK and OnSendFailed never run. The cancel
    /// request itself is sent without checking its reply.
    /// </summary>
    public void CancelPlayOnline()
    {
        if (playOnlineCoroutine != null)
        {
            StopCoroutine(playOnlineCoroutine);
        }
        StartCoroutine(SendCancelPlayOnline());
    }

    private IEnumerator SendCancelPlayOnline()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        var w = ClientUser.PostService("CancelPlayOnline", dic);
        yield return w;
    }

    public void PlayOnline(int bet, System.Action OnSendOK, System.Action OnSendFailed)
    {
        playOnlineCoroutine = SendPlayOnline(bet, OnSendOK, OnSendFailed);
        StartCoroutine(playOnlineCoroutine);
    }

    /// <summary>
    /// Sends the bet to PlayOnline and, on success, hands the room to PhotonController.
    /// OnJoiningToRoom fires before the Photon call and OnSendOK fires after it.
    /// </summary>
    private IEnumerator SendPlayOnline(int bet, System.Action OnSendOK, System.Action OnSendFailed)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("bet", bet.ToString());
        var w = ClientUser.PostService("PlayOnline", dic);
        yield return w;
        if (w.error != null && w.error.Length > 0)
        {
            OnSendFailed();
        }
        else
        {
            var result = JsonUtility.FromJson<PlayOnlineInfo>(w.text);
            // For example, RoomType 2 builds a local room through CreateFakeGame, 1 uses
            // CreateOrJoinRandom, and 0 calls OnSendFailed.
            if (result.RoomType > 0)
            {
                currentRoomId = result.RoomId;

                if (OnJoiningToRoom != null) OnJoiningToRoom();
                if (result.RoomType == 2)
                {
                    GameState.fakeRoom = result;
                    
                    PhotonController.Instance.CreateFakeGame(currentRoomId, bet);
                }
                else
                {
                    PhotonController.Instance.CreateOrJoinRandom(currentRoomId, bet);
                }
                OnSendOK();
            }
            else
            {
                OnSendFailed();
            }
            
        }
        // Cleared after either outcome, so a later CancelPlayOnline only sends the cancel request.
        playOnlineCoroutine = null;
    }
    
    /// <summary>
    /// Sends result code 2 to accept or 3 to refuse. Failure means a transport error or the literal
    /// reply "false". On accept, it joins a room named after the local Facebook user id, which
    /// matches SendInviteWait, where the inviter creates a room named with the invited player's id.
    /// </summary>
    private IEnumerator SendAcceptStatus(string fromId, bool isAccepted, System.Action OnSendOK, System.Action OnSendFailed)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("result", (isAccepted ? 2 : 3).ToString());
        var w = ClientUser.PostService("SetRequestStatus", dic);
        yield return w;
        if ((w.error != null && w.error.Length > 0) || w.text == "false")
        {
            OnSendFailed();
        }
        else
        {
            if (isAccepted)
            {
                currentRoomId = FacebookController.fbUserId;
                if (OnJoiningToRoom != null) OnJoiningToRoom();

                PhotonController.Instance.JoinRoom(currentRoomId);
            }
            OnSendOK();
        }
    }

    /// <summary>
    /// While an invite or a created room is pending, the call is dropped without running either
    /// callback. Setting PendingRoom makes StartUpdate stop sending friend ids and ignore the
    /// replies. A transport error resets status to Available, and the reply "true" creates the room
    /// named toId.
    /// </summary>
    private IEnumerator SendInviteWait(string toId, string msg, int bet, System.Action OnSendOK, System.Action OnSendFailed)
    {
        if (status == PlayerStatus.PendingRoom || status == PlayerStatus.PendingPlayer) yield break;
        
        this.bet = bet;
        status = PlayerStatus.PendingRoom;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("toId", toId);
        dic.Add("msg", msg);
        dic.Add("bet", bet.ToString());
        var w = ClientUser.PostService("SendRequest", dic);
        yield return w;
        if (w.error != null && w.error.Length > 0)
        {
            status = PlayerStatus.Available;
            OnSendFailed();
        }
        else if (w.text == "true")
        {
            currentRoomId = toId;
            OnSendOK();
            if (OnJoiningToRoom != null) OnJoiningToRoom();

            PhotonController.Instance.CreateRoom(currentRoomId, this.bet);
        }
        else
        {
            // When the server does not answer "true", the status goes back to the value saved
            // under CURRENT_STATUS, not to Available.
            status = (PlayerStatus)PlayerPrefs.GetInt("CURRENT_STATUS");
            OnSendFailed();
        }
    }

    /// <summary>
    /// Friend ids are left out while status is PendingRoom. The status is sent as its integer enum
    /// value.
    /// </summary>
    private IEnumerator StartUpdate()
    {
        isUpdating = true;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        if (friends != null && friends.Count > 0 && status != PlayerStatus.PendingRoom)
        {
            dic.Add("friendids", string.Join(",", friends.ToArray()));
            dic.Add("isfriend", isFriends ? "1" : "0");
        }

        dic.Add("status", ((int)status).ToString());
        var w = ClientUser.PostService("CheckStatus", dic);
        yield return w;
        // An error that is null or only whitespace counts as success.
        if (w.error == null || w.error.Trim().Length == 0)
        {
            msg = JsonUtility.FromJson<ClientMessage>(w.text);
            // PendingPlayer means this client waits in a room it created for an invited player.
            // Only an Offline or Refused RequestResult is acted on: the client shows a dialog and
            // restores the saved status. Any other result is ignored.
            if (status == PlayerStatus.PendingPlayer)
            {
                if (msg.RequestResult == RequestResult.Offline ||
                    msg.RequestResult == RequestResult.Refused)
                {
                    // This generic text is replaced in both branches that reach here.
                    var m = "The player has " + msg.RequestResult.ToString();
                    if (msg.RequestResult == RequestResult.Refused)
                    {
                        m = "The player has refused your request!";
                    }
                    if (msg.RequestResult == RequestResult.Offline)
                    {
                        m = "The player has offline!";
                    }
                    DialogController.instance.ShowStatusRequestDialog(m, DialogShow.REPLACE_CURRENT);
                    status = (PlayerStatus) PlayerPrefs.GetInt("CURRENT_STATUS");
                }
            }
            else if (status != PlayerStatus.PendingRoom)
            {
                if (msg.Users != null)
                {
                    users = msg.Users;
                    if (OnUpdateFriendStatus != null) OnUpdateFriendStatus();
                }

                // The invite dialog opens only for a non-blank sender id and only when no request
                // dialog is already showing.
                if (msg.Request != null && msg.Request.playerId != null && msg.Request.playerId.Trim().Length > 0 &&
                    !isShowingRequest)
                {
                    isShowingRequest = true;
                    DialogController.instance.ShowInvitePlayDialog(msg.Request.playerId, msg.Request.bet, msg.Request.msg, DialogShow.REPLACE_CURRENT);
                }
            }
        }
        // Both values are reset whether or not the request succeeded, so the countdown to the next
        // poll restarts.
        isUpdating = false;
        remainTime = timeToUpdate;
    }

    public void UpdateRuby(int ruby)
    {
        StartCoroutine(UpdateRubyCoroutine(ruby));
    }

    private IEnumerator UpdateRubyCoroutine(int ruby)
    {
        // Waits for the ruby update request. Its result is not checked.
        yield return ClientUser.UpdateRuby(ruby);
    }

    public void SubmitScore(string otherid, int score, int otherScore, int ruby)
    {
        // The first attempt starts with trycount 1.
        StartCoroutine(SendSubmitScore(otherid, score, otherScore, ruby, 1));
    }

    /// <summary>
    /// On error it waits one second and tries again with trycount + 1. Trace: attempt 1 fails, then
    /// after 1 s attempt 2 runs; if that fails too, 2 &lt; 2 is false and it stops. So there are at
    /// most two attempts.
    /// </summary>
    private IEnumerator SendSubmitScore(string otherid, int score, int otherScore, int ruby, int trycount)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("otherid", otherid);
        dic.Add("score", score + "");
        dic.Add("otherScore", otherScore + "");
        dic.Add("ruby", ruby + "");
        var w = ClientUser.PostService("SubmitScore", dic);
        yield return w;
        if (w.error != null && w.error.Length > 0 && trycount < 2)
        {
            yield return new WaitForSeconds(1);
            yield return SendSubmitScore(otherid, score, otherScore, ruby, trycount + 1);
        }
    }

}
