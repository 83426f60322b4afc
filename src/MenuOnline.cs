/*
 * Drives the online menu. Start restores the cached name, status and stats from PlayerPrefs and
 * subscribes to Facebook and Photon events. Half a second later it initializes or reuses the
 * Facebook SDK, which starts a Facebook login. A successful Facebook login sets the ids and runs
 * Login, while a failed one runs Login with the saved nickname or shows the login panel. Login
 * fetches the player record, then refreshes stats, rubies, music, the daily-game button and Photon
 * custom properties, and finally opens the saved tab. Share and invite wait for Facebook login
 * through pendingAction, matchmaking retries from Update, and OnDestroy removes every handler that
 * Start added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MenuOnline : MonoBehaviour
{
	/// <summary>
	/// Rubies credited for a completed share and for a completed app request.
	/// </summary>
	const int SHARE_RUBY = 5;
	const int INVITE_RUBY = 5;
	/// <summary>
	/// One day in seconds. A share inside this window since the last one is refused.
	/// </summary>
	const int SHARE_PERIOD = 60 * 60 * 24;

	private static MenuOnline _instance = null;

	public static MenuOnline Instance { get { return _instance; }}

	/// <summary>
	/// Sets _instance at construction so Instance works before Start runs; Start sets it again.
	/// </summary>
	public MenuOnline ()
	{
		_instance = this;
	}

	public InputField inputName;
	public InputField inviteMessage;
	public Image myAvatar;
	public Image onlineAvatar;
	public Text myName;
	public Text scoreText, winText;
	public Text rubyText;
	public Text onlineName;
	public Text onlineScore;
	public Text onlineWin;
	public Text dailyMessage;
	public Image statusImage;
	public Button OnlineButton;
	public GameObject emailButton;
	public GameObject dailyGameButton;
	public GameObject loading;
	public GameObject loginPanel;
	public GameObject statusPanel;
	public GameObject emailPanel;
	public GameObject addFriendPanel;
	public GameObject settingPanel;
	public GameObject invitePanel;
	public GameObject onlinePanel;
	public GameObject dailyGamePanel;
	public GameObject [] tabPanels;
	public Button [] tabButtons;
	public Sprite tabActive, tabDeactived;
	public Sprite avaiableStatus, friendStatus, invisibleStatus;
	int activeTabIndex;

	string playerName = string.Empty;
	int avatarIndex = 2;
	PlayerStatus currentStatus;
	string pendingAction;
	bool hasDailyGame = false;
	
	void Start ()
	{
		_instance = this;
		loginPanel.SetActive (false);
		loading.SetActive (false);
		emailButton.SetActive (false);
		settingPanel.SetActive(false);
		emailPanel.SetActive(false);
		invitePanel.SetActive(false);
		onlinePanel.SetActive(false);
		dailyGameButton.SetActive(false);
		dailyGamePanel.SetActive(false);
		// fbid starts empty and is replaced only when a Facebook login calls SetId again.
		ClientUser.SetId (string.Empty);
		playerName = PlayerPrefs.GetString ("PLAYER_NAME", string.Empty);
		avatarIndex    = PlayerPrefs.GetInt ("PLAYER_AVT", 2);
		currentStatus =  (PlayerStatus)PlayerPrefs.GetInt ("CURRENT_STATUS", (int)PlayerStatus.Available);
		OnlineMessageController.Instance.status = currentStatus;
		SetStatus ((int)currentStatus);
		inputName.text = playerName;
		myName.text = playerName;
		int win = PlayerPrefs.GetInt ("SV_WIN", 0);
		int lose = PlayerPrefs.GetInt ("SV_LOSE", 0);
		int score = PlayerPrefs.GetInt ("SV_SCORE", 0);
		// Shown as wins over games played, e.g. 3 wins and 2 losses gives "3/5".
		this.winText.text = win + "/" + (win + lose).ToString ();
		this.scoreText.text = score.ToString ();
		rubyText.text = CurrencyController.GetBalance ().ToString ();
		FacebookController.instance.onFacebookInitComplete += OnFaceBookInitCompleted;
		FacebookController.instance.onFacebookLoginFailed += OnFaceBookLoginFailed;
		FacebookController.instance.onFacebookLoginUpdateComplete += OnFaceBookUpdateCompleted;
		FacebookController.instance.onFacebookLoginComplete += OnFaceBookLoginCompleted;
		// Two handlers on the same event run in subscription order: OnFaceBookLoginCompleted
		// first, then RunPendingAction.
		FacebookController.instance.onFacebookLoginComplete += RunPendingAction;
		FacebookController.instance.onShareLinkComplete += OnShareGameComplete;
		FacebookController.instance.onAppRequestComplete += OnAppRequestComplete;
		OnlineMessageController.Instance.OnJoiningToRoom += OnJoiningToRoom;
		PhotonController.Instance.OnJoinRoomFailed += OnJoinToRoomFailed;
		PhotonController.Instance.OnConnectionFailed += OnConnectionFailed;
		// Drops any Photon session still open when this menu loads.
		if(PhotonNetwork.connected) {
			PhotonNetwork.Disconnect();
		}
		
		StartCoroutine(InitFaceBook ());
	}

	IEnumerator InitFaceBook ()
	{
		// If the SDK is already initialized, the completion handler is called directly, which
		// still starts a Facebook login.
		yield return new WaitForSeconds (0.5f);
		if (!FB.IsInitialized) {
			FacebookController.instance.InitFacebook ();
		} else {
			OnFaceBookInitCompleted();
		}
	}

	IEnumerator InitTab ()
	{
		yield return new WaitForSeconds(1);
		// TabClick turns a saved index of 0 into 1.
		this.TabClick(PlayerPrefs.GetInt ("CURRENT_TAB", 0));
	}

	public void OnSettingClick ()
	{
		settingPanel.SetActive(!settingPanel.activeSelf);
	}

	/// <summary>
	/// Busy maps to the friendStatus sprite. Any status outside these three leaves the sprite
	/// unchanged.
	/// </summary>
	void SetStatusText ()
	{
		if (currentStatus == PlayerStatus.Available) {
			statusImage.sprite = this.avaiableStatus;
		} else if (currentStatus == PlayerStatus.Busy) {
			statusImage.sprite =  this.friendStatus;
		} else if (currentStatus == PlayerStatus.Offline) {
			statusImage.sprite =  this.invisibleStatus;
		}
	}
	
	/// <summary>
	/// Takes an int so UI events can call it. It stores the raw value, hides the status panel and
	/// pushes the status to OnlineMessageController.
	/// </summary>
	public void SetStatus (int status)
	{
		currentStatus = (PlayerStatus)status;

		PlayerPrefs.SetInt ("CURRENT_STATUS", status);
		statusPanel.SetActive (false);
		OnlineMessageController.Instance.status = currentStatus;
		SetStatusText ();
	}

	public void ShowAddFriend ()
	{
		addFriendPanel.SetActive (true);
	}

	public void OnNickNameEndEdit ()
	{
		// Reads the stored name and falls back to the field text only when no name is stored.
		playerName = PlayerPrefs.GetString ("PLAYER_NAME", inputName.text); 
	}

	void OnJoiningToRoom ()
	{
		ShowLoading (true, "Joining room...");
	}
	
	void OnJoinToRoomFailed ()
	{
		loading.SetActive (false);
	}

	void OnFaceBookInitCompleted ()
	{
		FacebookController.instance.LoginFacebook ();
	}

	public void ShowEmailPanel ()
	{
		emailPanel.SetActive (!emailPanel.activeSelf);
	}

	void OnFaceBookLoginFailed ()
	{
		// Without Facebook, a saved nickname is enough to log in to the web service. Otherwise the
		// player has to enter one first.
		if (playerName.Length > 0) {
			StartCoroutine(Login());
		} else {
			ShowLoginPanel ();
		}
	}

	public void ShowChangeStatus ()
	{
		statusPanel.SetActive (true);
	}

	public void ShowLoginPanel ()
	{
		// OnOK is rebound every time, so the panel's confirm always calls back into this menu.
		if (!FB.IsLoggedIn) {
			loginPanel.SetActive (true);
			loginPanel.GetComponent<LoginPanel> ().OnOK = OnLoginPanelOK;
		}
	}

	void OnLoginPanelOK ()
	{
		playerName = inputName.text;
		myName.text = inputName.text;
		PlayerPrefs.SetString ("PLAYER_NAME", playerName);
		Hashtable propCustom = new Hashtable ();
		propCustom.Add ("dvid", ClientUser.GetDeviceId ());
		propCustom.Add ("name", playerName);
		PhotonNetwork.player.SetCustomProperties (propCustom);
		loginPanel.SetActive (false);
		StartCoroutine (Login ());
	}

	IEnumerator Login ()
	{
		// Each Login retries Init until one attempt succeeds.
		if (!ClientUser.IsInited) {
			yield return ClientUser.Init ();
		}
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add ("date", ClientUser.date);
		// Location lookup runs only for a Facebook login with no user loaded and no nickname. A
		// location found earlier is still sent on later logins.
		if (ClientUser.user == null && playerName.Length == 0 && FB.IsLoggedIn) {
			WWW w = new WWW (ClientUser.serviceIp2Location);
			yield return w;
			if (w.error == null || w.error.Length == 0) { 
				ClientUser.location = JsonUtility.FromJson<UserLocation> (w.text);
			}
		}
		if (ClientUser.location != null) {
			dic.Add ("country_code", ClientUser.location.country_code);
			dic.Add ("country_name", ClientUser.location.country_name);
			dic.Add ("city", ClientUser.location.city);
		}
		dic.Add ("nickname", playerName);
		if (ClientUser.user != null) {
			dic.Add ("avatar", ClientUser.user.Avatar);
		}
		WWW www = ClientUser.PostService ("Login", dic);
		yield return www;
		if (www.error == null || www.error.Length == 0) {
			LoginData loginData = JsonUtility.FromJson<LoginData>(www.text);
			ClientUser.user = loginData.usr;
			ClientUser.hasChallenge = loginData.haschall;
			// ClientUser.frequest keeps its earlier list when the response has none.
			if (loginData.frequest != null) {
				ClientUser.frequest = new List<User>(loginData.frequest);
			}
			User usr = loginData.usr;
			winText.text = usr.Win.ToString () + "/" + (usr.Win + usr.Lose).ToString ();
			scoreText.text = usr.Score.ToString ();

			// DAILY_DATE must be in MM/dd/yyyy form, because ParseExact throws on anything else
			// and ends the coroutine.
			string sdailyGame = CPlayerPrefs.GetString("DAILY_DATE", string.Empty);
			CPlayerPrefs.SetBool("HAS_DAILY", loginData.hasDailyGame);
			System.DateTime dailyGame = DateTime.Now;
			if (sdailyGame.Length > 0)
			{
				dailyGame = DateTime.ParseExact(sdailyGame, "MM/dd/yyyy", null);
			}
			dailyGameButton.SetActive(true);
			this.hasDailyGame = loginData.hasDailyGame;
			// The icon is full when a daily game exists and its date has passed or none is stored.
			// If the date is still ahead, it fills by the share of the day elapsed, e.g. 18:00
			// gives 1080/1440 = 0.75. With no daily game it is fixed at 0.9.
			if (loginData.hasDailyGame) {
				if (sdailyGame == string.Empty || dailyGame <= System.DateTime.Now)
				{
					dailyGameButton.transform.GetChild(0).GetComponent<Image>().fillAmount = 1.0f;
				}
				else
				{
					dailyGameButton.transform.GetChild(0).GetComponent<Image>().fillAmount = (DateTime.Now.Hour * 60 + DateTime.Now.Minute) / 1440f;
				}
			} else {
				dailyGameButton.transform.GetChild(0).GetComponent<Image>().fillAmount = 0.9f;
			}

			// The server nickname is adopted only when there is no local one.
			if (playerName.Length == 0 && usr.NickName.Trim().Length > 0) {
				playerName = usr.NickName; 
				PlayerPrefs.SetString ("PLAYER_NAME", playerName);
			}
			// The avatar string is parsed as an index into the avatar sprites. Facebook players
			// keep the picture that GetMyImage loads.
			if (!FB.IsLoggedIn && loginData.usr.Avatar != null && loginData.usr.Avatar.Length > 0) {
				int id = int.Parse (loginData.usr.Avatar);
				myAvatar.sprite = OnlineMessageController.Instance.avatars [id];
			}
			PlayerPrefs.SetInt ("SV_WIN", usr.Win);
			PlayerPrefs.SetInt ("SV_LOSE", usr.Lose);
			PlayerPrefs.SetInt ("SV_SCORE", usr.Score);
			if ((loginData.frequest != null && loginData.frequest.Length > 0) || ClientUser.hasChallenge) {
				emailButton.SetActive (true);
				// The badge counts friend requests plus one for a pending challenge, e.g. 2
				// requests and a challenge shows "3".
				emailButton.GetComponentInChildren<Text> ().text = ((loginData.frequest != null ? loginData.frequest.Length : 0) + (ClientUser.hasChallenge ? 1 : 0)).ToString ();
			}

			if (!FB.IsLoggedIn) {
				// Facebook players get InitTab from OnFaceBookLoginCompleted instead. InitTab is
				// also started again at the end of Login.
				yield return InitTab();
			}
			// A positive server balance seeds the local one only when no local ruby exists.
			// Otherwise, if the two differ, the server's own value is posted to UpdateRuby and the
			// local balance is left as it is.
			if (usr.Ruby > 0 && !CurrencyController.HasRuby ()) {
				CurrencyController.SetBalance (usr.Ruby);
			}  else if (CurrencyController.GetBalance () != usr.Ruby && usr.Ruby > 0) {
				yield return ClientUser.UpdateRuby (usr.Ruby);
			}
			rubyText.text = CurrencyController.GetBalance ().ToString ();
			// isLoadedMusic is static, so the remote track is downloaded at most once per run,
			// even across scene reloads.
			if (loginData.musicBg != null && loginData.musicBg != string.Empty && !isLoadedMusic) {
				StartCoroutine (LoadMusicOnline (loginData.musicBg));
			} else {
				Music.instance.Play (Music.Type.Menu);
			}
			Hashtable propCustom = new Hashtable ();
			propCustom.Add ("dvid", ClientUser.GetDeviceId ());
			propCustom.Add ("name", playerName);
			propCustom.Add ("avt", loginData.usr.Avatar);
			myName.text = playerName;

			PhotonNetwork.player.SetCustomProperties (propCustom);
		} else {
			// On a failed request the player stays in Photon with the device id, name and an empty
			// avatar, and the daily-game button is hidden.
			Hashtable propCustom = new Hashtable ();
			propCustom.Add ("dvid", ClientUser.GetDeviceId ());
			propCustom.Add ("name", playerName);
			propCustom.Add ("avt", string.Empty);
			myName.text = playerName;

			PhotonNetwork.player.SetCustomProperties (propCustom);
			
			dailyGameButton.SetActive(false);
			Music.instance.Play (Music.Type.Menu);
		}
		StartCoroutine (InitTab ());
	}

	static bool isLoadedMusic = false;

	IEnumerator LoadMusicOnline (string music)
	{
		WWW www = new WWW (ClientUser.GetContentUrl ("musics/" + music));
		yield return www;
		if (www.error == null || www.error.Length == 0) {
			// Replaces slot 1 of the music clips. The menu music plays whether or not the download
			// worked.
			Music.instance.musicClips[1] = www.GetAudioClip ();
			isLoadedMusic = true;
		}
		Music.instance.Play (Music.Type.Menu);
	}

	public void OnDailyGameClick()
	{
		Sound.instance.PlayButton(Sound.Button.Default);
		string sdailyGame = CPlayerPrefs.GetString ("DAILY_DATE", string.Empty);
		System.DateTime dailyGame = DateTime.Now;
		if (sdailyGame.Length > 0)
		{
			dailyGame = DateTime.ParseExact(sdailyGame, "MM/dd/yyyy", null);
		}
		// The WordPicture scene loads only when a daily game exists and the stored date has passed
		// or is absent. Otherwise a message explains whether to wait or that the game is still
		// loading.
		if ((sdailyGame == string.Empty || System.DateTime.Now >= dailyGame) && this.hasDailyGame) {
			CUtils.LoadScene("WordPicture", true);
		} else {
			this.dailyMessage.text = this.hasDailyGame ? "YOU NEED WAIT FOR TOMOROW TO PLAY!" : "WE ARE SORRY! THE NEW GAME IS LOAING...";
			this.dailyGamePanel.SetActive(true);
			this.dailyGamePanel.transform.GetChild(0).GetComponent<Animator>().SetTrigger("Show");
		}
	}

	public void OnCloseDailyPanel()
	{
		Sound.instance.PlayButton(Sound.Button.Default);
		this.dailyGamePanel.SetActive(false);
	}

	void OnFaceBookUpdateCompleted ()
	{
		// The Facebook name overrides the typed nickname, and the field is locked.
		inputName.readOnly = true; 
		myName.text = FacebookController.fbUserName;
		playerName = FacebookController.fbUserName;
		PlayerPrefs.SetString ("PLAYER_NAME", playerName);
		PhotonNetwork.player.NickName = playerName;
		Hashtable propCustom = new Hashtable ();
		propCustom.Add ("dvid", ClientUser.GetDeviceId ());
		propCustom.Add ("fbid", FacebookController.fbUserId);
		propCustom.Add ("name", FacebookController.fbUserName);
		PhotonNetwork.player.SetCustomProperties (propCustom);
		
	}

	void OnFaceBookLoginCompleted ()
	{
		// SetId must come before Login so the login request carries the Facebook id.
		ClientUser.SetId (FacebookController.fbUserId);
		StartCoroutine (Login ());
		inputName.readOnly = true; 
		FacebookController.instance.GetMyImage (this, this.myAvatar);
		StartCoroutine (InitTab());
	}

	public void OnShareGameClick ()
	{
		// Seconds left is SHARE_PERIOD minus the value from GetActionDeltaTime. For example, 3600
		// leaves 82800 seconds, which Mathf.Round turns into "23 hours". A result of zero or less,
		// or one of SHARE_PERIOD or more, lets the share go ahead.
		float deltaShareTime = (float)(SHARE_PERIOD - CUtils.GetActionDeltaTime ("share_facebook"));
		if (deltaShareTime > 0 && deltaShareTime < SHARE_PERIOD) {
			string sTime;
			if (deltaShareTime > 60 * 60) {
				float hours = Mathf.Round (deltaShareTime / (60 * 60));
				sTime = hours == 1 ? "an hour" : hours + " hours";
			} else if (deltaShareTime > 60) {
				float mins = Mathf.Round (deltaShareTime / 60);
				sTime = mins == 1 ? "a minute" : mins + " minutes";
			} else {
				float secs = Mathf.Round (deltaShareTime);
				sTime = secs == 1 ? "a second" : secs + " seconds";
			}
			Toast.instance.ShowMessage ("Please wait " + sTime + " for the next share", 1.5f);
			return;
		}
		
		if (FB.IsLoggedIn) {
			FacebookController.instance.ShareLink ();
		} else {
			FacebookController.instance.LoginFacebook ();
			// Resumed by RunPendingAction once the Facebook login completes.
			pendingAction = "share";
		}
	}

	public void OnInviteFriendClick ()
	{
		if (FB.IsLoggedIn) {
			invitePanel.transform.GetChild (0).Find ("Avatar").GetComponent<Image> ().sprite = myAvatar.sprite;
			invitePanel.SetActive (true);
		} else {
			pendingAction = "invite";
			FacebookController.instance.LoginFacebook ();
		}
	}

	public void OnInviteOK()
	{
		invitePanel.SetActive (false);
		FacebookController.instance.InviteFriendAppRequest (this.inviteMessage.text);
	}
	public void OnInviteCancel()
	{
		invitePanel.SetActive (false);
	}

	void OnInviteCallBack (bool result)
	{
		pendingAction = null;
	}
	
	void RunPendingAction ()
	{
		// Any other value, including null, does nothing. Each action is cleared after it runs, so
		// it happens once per request.
		if (pendingAction == "share") {
			FacebookController.instance.ShareLink ();
			pendingAction = null;
		} else if (pendingAction == "invite") {
			invitePanel.transform.GetChild (0).Find ("Avatar").GetComponent<Image> ().sprite = myAvatar.sprite;
			invitePanel.SetActive (true);
			pendingAction = null;
		}
	}
	
	void OnShareGameComplete ()
	{
		Toast.instance.ShowMessage ("You've received " + SHARE_RUBY + " rubies", 1.5f);
		CurrencyController.CreditBalance (SHARE_RUBY);
		rubyText.text = CurrencyController.GetBalance ().ToString ();
		// Stores the share time that OnShareGameClick measures against.
		CUtils.SetActionTime ("share_facebook");
	}
	
	void OnAppRequestComplete ()
	{
		Toast.instance.ShowMessage ("You've received " + INVITE_RUBY + " rubies", 1.5f);
		CurrencyController.CreditBalance (INVITE_RUBY);
		rubyText.text = CurrencyController.GetBalance ().ToString ();
		// An invite reward is also pushed to OnlineMessageController, which the share reward is
		// not.
		OnlineMessageController.Instance.UpdateRuby (CurrencyController.GetBalance ());
	}
	void OnDestroy ()
	{
		FacebookController.instance.onFacebookInitComplete -= OnFaceBookInitCompleted;
		FacebookController.instance.onFacebookLoginFailed -= OnFaceBookLoginFailed;
		FacebookController.instance.onFacebookLoginUpdateComplete -= OnFaceBookUpdateCompleted;
		FacebookController.instance.onFacebookLoginComplete -= OnFaceBookLoginCompleted;
		FacebookController.instance.onFacebookLoginComplete -= RunPendingAction;
		FacebookController.instance.onShareLinkComplete -= OnShareGameComplete;
		FacebookController.instance.onAppRequestComplete -= OnAppRequestComplete;
		OnlineMessageController.Instance.OnJoiningToRoom -= OnJoiningToRoom;
		PhotonController.Instance.OnJoinRoomFailed -= OnJoinToRoomFailed;
		PhotonController.Instance.OnConnectionFailed -= OnConnectionFailed;
	}

	void OnConnectionFailed ()
	{
		ShowLoading (false, "Loading...");
	}

	public void ShowLoading (bool isShow, string text = "Loading...", UnityEngine.Events.UnityAction onCancel = null)
	{
		loading.SetActive (isShow);
		if (isShow) {
			loading.GetComponentInChildren<Text> ().text = text;
			// The cancel button shows only when onCancel is given. Its click event is replaced
			// rather than added to, so earlier cancel handlers no longer fire.
			loading.transform.GetComponentInChildren<Button> ().gameObject.SetActive (onCancel != null);
			if (onCancel != null) {
				loading.transform.GetComponentInChildren<Button> ().onClick = new Button.ButtonClickedEvent ();
				loading.transform.GetComponentInChildren<Button> ().onClick.AddListener (onCancel);
			}
		}
	}

	public void TabClick (int tabIndex) 
	{
		// Tab 0 is never opened, so saved values 0 and 1 both open tab 1.
		if (tabIndex == 0) {
			tabIndex = 1;
		}
		activeTabIndex = tabIndex;
		for (int i = 0; i < tabPanels.Length; i++) {
			if (i == tabIndex) {
				tabPanels [i].SetActive (true);
				tabButtons [i].image.sprite = tabActive;
			} else {
				tabPanels [i].SetActive (false);
				tabButtons [i].image.sprite = tabDeactived;
			}
		}
		PlayerPrefs.SetInt ("CURRENT_TAB", activeTabIndex);
		// Panels without a LoadList receiver are skipped because of DontRequireReceiver.
		this.tabPanels[tabIndex].SendMessage("LoadList", SendMessageOptions.DontRequireReceiver);
	}
	
	public void ShowDailyChallenge ()
	{
		DialogController.instance.ShowDailyChallengeDialog ();
	}

	public void OnShowOnlineMode ()
	{
		onlineName.text = this.myName.text;
		onlineScore.text = this.scoreText.text;
		onlineWin.text = this.winText.text;
		onlineAvatar.sprite = myAvatar.sprite;
		this.onlinePanel.SetActive(true);
	}

	public void OnCancelOnlineMode ()
	{
		this.onlinePanel.SetActive(false);
	}
	
	public void OnStartMatchClick ()
	{
		// Needs at least ONLINE_BET rubies, otherwise the shop opens. Setting allowReconnect to 0
		// makes the next Update start matchmaking.
		if (CurrencyController.GetBalance () >= GameState.ONLINE_BET) {
			isPlayOnlineClick = true;
			this.allowReconnect = 0;
			Instance.ShowLoading (true, "Matching your game...", CancelPlayOnline);
		} else {
			DialogController.instance.ShowDialog (DialogType.Shop);
		}
	}

	void CancelPlayOnline ()
	{
		OnlineMessageController.Instance.CancelPlayOnline ();
		isPlayOnlineClick = false;
		Instance.ShowLoading (false, "Loading...", null);
	}

	bool isPlayOnlineClick = false;
	/// <summary>
	/// allowReconnect acts as a countdown. -1000 means a request is in flight or done, and values
	/// from 0 down to just below 0 mean a request is due.
	/// </summary>
	float allowReconnect = -1;
	void Update()
	{
		if (isPlayOnlineClick)
		{
			// The > -100 bound stops calls while a request is in flight. After a failure the value
			// is set to 1 and counts down by deltaTime, so a retry fires about one second later.
			if (allowReconnect <= 0 && allowReconnect > -100) {
				allowReconnect = -1000;
				OnlineMessageController.Instance.PlayOnline (GameState.ONLINE_BET, OnSuccessOnlinePlayCallBack, OnFailedOnlinePlayCallBack);
			} else {
				allowReconnect -= Time.deltaTime;
			}
		}
	}

	void OnSuccessOnlinePlayCallBack()
	{
		isPlayOnlineClick = false;
		allowReconnect = -1000;
	}

	void OnFailedOnlinePlayCallBack()
	{
		allowReconnect = 1;
	}
}
