/*
 * Runs one timed word-finding match, either against a second client over Photon or against a local
 * bot when GameState.isFakeRoom is set. Start decides who begins: the master client waits for a
 * joiner, while a joining client and offline mode start at once. Each guess goes through
 * CheckAnswer, which locks the word for both sides through LockAnswer and, if the word is still in
 * the remaining list, scores it through AddAnswer. The match ends when the list empties or the
 * clock runs out, and FinishedGame then runs on every client. A replay needs two ReplayRpc calls,
 * after which the master fetches a new level, publishes it as room properties and starts the next
 * round.
 */
using Photon;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;

public class MultiplayerController : MonoBehaviour, IPunObservable
{
	public Player myPlayer;
	public Player otherPlayer;
	private PhotonView view;
	private float startTime;

	public GameObject panelWait;
	public GameObject panelFinished;
	public GameObject panelDisconnect;
	public GameObject replayButton;
	public GameObject winerTitle;
	public Text waitText;
	public Text disconnectButtonText;

	bool isStarted;
	bool isFinished;

	public GameObject progressLeft;
	public GameObject progressRight;
	public GameObject progress;

	public Text winnerName;
	public Text winnerScore;
	public Text winnerRuby;
	public Text loserName;
	public Text loserScore;
	public Text leavePlayer;
	public Text timerText;
	public Text wordRemain;
	public Text loserTitleText;

	public Image winnerAvatar;
	public Image loserAvatar;

	public GameObject cupObject;
	public GameObject rewardButton;

    public GameObject replayWin;
    public GameObject replayLose;

    int replayCount;

	/// <summary>
	/// Start assigns _Instance again, so Instance returns the component that is actually running in
	/// the scene.
	/// </summary>
	public MultiplayerController()
	{
		_Instance = this;
	}

	/// <summary>
	/// Words not yet found. AddAnswer removes from it, and an empty list ends the match.
	/// </summary>
	private List<string> lsWord = new List<string>();
	/// <summary>
	/// Every word submitted by either side, right or wrong, so repeats are rejected.
	/// OnPhotonSerializeView keeps it in step between clients.
	/// </summary>
	public List<string> answeredWords = new List<string>();
	public List<string> correctAnswerWords = new List<string>();

	private void Start()
	{
		_Instance = this;
		view = GetComponent<PhotonView>();
		myPlayer.DisplayPlayer(PhotonNetwork.player);

		OnlineMessageController.Instance.OnUpdateFriendStatus = null;
		if (!this.IsOfflineMode())
		{
			if (PhotonNetwork.player.CustomProperties.ContainsKey("fbid"))
			{
				OnlineMessageController.Instance.isAllowUpdate = true;
			}

			// int.Parse throws if the room has no numeric "bet" property. StartGame charges this
			// stake, and a win or a disconnect pays back twice the amount.
			bet = int.Parse(PhotonNetwork.room.CustomProperties["bet"].ToString());
			// A joining client finds the master already in the room, so the opponent is
			// otherPlayers[0]. The master instead starts in OnPhotonPlayerConnected.
			if (!PhotonNetwork.isMasterClient)
			{
                this.HideWait();
				otherPlayer.DisplayPlayer(PhotonNetwork.otherPlayers[0]);
				OnlineMessageController.Instance.status = PlayerStatus.Playing;
				this.StartGame();
			}
            else
			{
                this.ShowWait("Waiting for other player...");
			}
		}
		else
		{
			OnlineMessageController.Instance.isAllowUpdate = false;
			this.HideWait();
			bet = GameState.ONLINE_BET;
			// Scales the bot's answer delays in InitBotAnswer. A higher value makes the bot
			// slower.
			bot_mind = Random.Range(0.4f, 0.8f);

			otherPlayer.DisplayPlayer(GameState.fakeRoom.User);
			OnlineMessageController.Instance.status = PlayerStatus.Playing;
			this.StartGame();
		}

        panelFinished.SetActive(false);
        panelDisconnect.SetActive(false);
        this.replayButton.SetActive(true);

        // FinishedGame and OnVideoClick use this component without a null check, so it must sit on
        // the same GameObject.
        rewardScript = GetComponent<RewardedButton>();
		rewardButton.SetActive(false);

		CUtils.CloseBannerAd();
	}

	public void HideWait()
	{
		panelWait.SetActive(false);
	}

	public void ShowWait(string text)
	{
		panelWait.SetActive(true);
		waitText.text = text;
	}

	int bet;
	public void Replay()
	{
		// StartGame debits the bet again for every round, so the player must be able to cover it
		// before asking for a replay.
		if (CurrencyController.GetBalance() >= bet)
		{
			// replayCount is only counted on the master or offline. Zero means the opponent has
			// not asked yet, so this side waits for an accept.
			if (replayCount <= 0)
			{
                ShowWait("Waiting for other accept...");
			}
			else
			{
                ShowWait("Loading game data...");
			}
			
			panelFinished.SetActive(false);
			if (IsOfflineMode())
			{
				this.ReplayRpc(myPlayer.score > otherPlayer.score);
			}
			else
			{
				view.RPC("ReplayRpc", PhotonTargets.All, myPlayer.score > otherPlayer.score);
			}

			// The bot has not answered the replay request yet, so its countdown is rerolled to 1–5
			// s and it reacts soon after the player asks.
			if (bot_replayTime > 0)
			{
				bot_replayTime = Random.Range(1f, 5f);
			}
		}
		else
        {
            Toast.instance.ShowMessage("YOU HAVE NOT ENOUGH RUBY TO PLAY!", 1.5f);
        }
	}
    
	/// <summary>
	/// Shows the requester's win or loss marker on every client. Only the master, or the offline
	/// game, counts requests; the second request (player plus opponent, or player plus bot) loads
	/// the next level.
	/// </summary>
	[PunRPC]
	public void ReplayRpc(bool isWin)
	{
        if(isWin)
		{
			replayWin.SetActive(true);
		}
		else
		{
			replayLose.SetActive(true);
		}

		if (PhotonNetwork.isMasterClient || IsOfflineMode())
		{
			replayCount++;
			if (replayCount == 2)
			{
                ShowWait("Loading game data...");
                StartCoroutine(this.LoadLevel());
			}
		}
	}

	/// <summary>
	/// Picks the bot's next word and the delay before it answers, measured by bot_waitTime from
	/// zero. With more than 10 words left the word comes from the first third of the list, and with
	/// more than 5 from the first half. For example, 12 words gives Random.Range(0, 4), so index
	/// 0–3. With no words left, bot_word stays empty and the bot never answers.
	/// </summary>
	void InitBotAnswer(bool isStart = false)
	{
		bot_word = string.Empty;
		bot_timeToShowWord = 500;
        bot_waitTime = 0;
        if (lsWord.Count > 0)
        {
            int index = 0;
            if (lsWord.Count > 10)
            {
                index = Random.Range(0, lsWord.Count / 3);
            }
            else if (lsWord.Count > 5)
            {
                index = Random.Range(0, lsWord.Count / 2);
            }
            else
            {
                index = Random.Range(0, lsWord.Count);
            }
            bot_word = lsWord[index];

			if (isStart)
			{
                bot_playerStartTime = Time.timeSinceLevelLoad;
                // Integer Range, so the first answer comes after 3–14 s. MinTime and MaxTime
                // override the 2 and 50 defaults only when they are above 1.
                bot_timeToShowWord = Random.Range(3, 15);

				if (GameState.onlineLevel.MinTime > 1)
				{
					bot_timestart = GameState.onlineLevel.MinTime;
                }

				if (GameState.onlineLevel.MaxTime > 1)
                {
                    bot_timeend = GameState.onlineLevel.MaxTime;
                }
			}
			else
			{
				float diff = bot_timeend - bot_timestart;

				if (GameState.onlineLevel.Ratio != null && GameState.onlineLevel.Ratio.Length > 0)
				{
					// Scans from the last index down to 1 and applies the first Ratio[i] where 2i
					// is below the remaining count; Ratio[0] is never used. For example, with 5
					// ratios and 7 words left, i=4 gives 8, which is too many, and i=3 gives 6, so
					// diff is multiplied by Ratio[3].
					for (int i = GameState.onlineLevel.Ratio.Length - 1; i > 0; i--)
					{
						int j = i * 2;
						if (j < lsWord.Count)
						{
							diff *= GameState.onlineLevel.Ratio[i];
							break;
						}
					}
				}
				else
				{
					// Without ratios, more remaining words shrink the spread: 20 or more divides
					// it by 3, and fewer than 3 leaves it unchanged.
					if (lsWord.Count >= 20)
					{
						diff /= 3;
					}
					else if (lsWord.Count >= 18)
					{
						diff /= 2;
					}
					else if (lsWord.Count >= 15)
					{
						diff = 2.0f * diff / 3;
					}
					else if (lsWord.Count >= 12)
					{
						diff = 3.0f * diff / 4;
					}
					else if (lsWord.Count >= 10)
					{
						diff = 4.0f * diff / 5;
					}
					else if (lsWord.Count >= 7)
					{
						diff = 5.0f * diff / 6;
					}
					else if (lsWord.Count >= 5)
					{
						diff = 6.0f * diff / 7;
					}
					else if (lsWord.Count >= 3)
					{
						diff = 7.0f * diff / 8;
					}
				}

				// Example with the defaults: diff is 48, and 12 words left makes it 36. With
				// bot_mind 0.5 and a 4-letter word the factor is 2.5, and a multiplier of 0.8
				// gives a delay between 2 and 74 s.
				bot_timeToShowWord = Random.Range(bot_timestart, bot_timestart + Random.Range(0.6f, 1f) * diff * (bot_mind + bot_word.Length / 2f));

				int scoreDifference = myPlayer.score - otherPlayer.score;
				if (Mathf.Abs(scoreDifference) >= 20)
				{
					// A positive difference means the player leads, which shortens the bot's
					// delay; a negative one lengthens it. For example, a lead of 40 cuts the delay
					// by 10%.
					bot_timeToShowWord -= 0.5f * bot_timeToShowWord * (scoreDifference / 200f);
				}
			}
        }
	}
    
	[PunRPC]
	public void StartNewRound()
	{
		// Rebuilds the level from the room properties set by StartNewLevelData. "time" was stored
		// as 60 × Time, so dividing by 60 restores it. Only these three fields are set.
		GameState.onlineLevel = new OnlineLevel()
		{
			Words = PhotonNetwork.room.CustomProperties["answers"].ToString(),
			Word = PhotonNetwork.room.CustomProperties["word"].ToString(),
			Time = float.Parse(PhotonNetwork.room.CustomProperties["time"].ToString()) / 60
		};
		this.StartNewRoundAll();
	}

	void StartNewRoundAll()
	{
		this.HideWait();
		this.answeredWords.Clear();
		this.correctAnswerWords.Clear();
		this.StartGame();
	}

	IEnumerator LoadLevel()
	{
		// If the request fails or the JSON parses to null, nothing further happens and the wait
		// panel remains.
		WWW www = new WWW(ClientUser.GetServiceUrl("DataOnline", null));
		yield return www;
		if (www.error == null)
		{
			OnlineLevel onlineLevel = JsonUtility.FromJson<OnlineLevel>(www.text);
			if (onlineLevel != null)
			{
				this.StartNewLevelData(onlineLevel);
			}
		}
	}

	private void StartNewLevelData(OnlineLevel level)
	{
		GameState.onlineLevel = level;

		ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
		hash.Add("answers", level.Words);
		hash.Add("word", level.Word);
		hash.Add("time", 60 * level.Time);
		if (IsOfflineMode())
		{
			// Offline there is no room, so the round restarts locally after a short delay.
			Invoke("StartNewRoundAll", 1.5f);
		}
		else
		{
			// The properties are written before the RPC because StartNewRound reads them on every
			// client.
			PhotonNetwork.room.SetCustomProperties(hash);

			view.RPC("StartNewRound", PhotonTargets.All);
		}
	}

	private void StartGame()
	{
		// Seconds in the round, which FixedUpdate uses as the timer limit.
		GameState.timeOnline = 60 * GameState.onlineLevel.Time;
		replayCount = 0;
		isStarted = true;
		isFinished = false;
		progressRight.SetActive(false);
		startTime = Time.timeSinceLevelLoad;
		myPlayer.Clear();
		otherPlayer.Clear();


		// Answers arrive as one comma-separated string.
		lsWord = new List<string>(GameState.onlineLevel.Words.Split(','));
		this.wordRemain.text = lsWord.Count.ToString();
		Pan.instance.Load(GameState.onlineLevel.Word);
		// Every round charges the stake, including replays.
		CurrencyController.DebitBalance(bet);
		OnlineMessageController.Instance.UpdateRuby(CurrencyController.GetBalance());

		if (IsOfflineMode())
		{
			InitBotAnswer(true);
		}
	}
	
	public static MultiplayerController Instance
	{
		get
		{
			return _Instance;
		}
	}

	private void OnDestroy()
	{
		PhotonNetwork.LeaveRoom();
	}
	
	/// <summary>
	/// Reached on the waiting master when the opponent joins, which starts the master's side of the
	/// match.
	/// </summary>
	public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (!IsOfflineMode())
		{
			OnlineMessageController.Instance.status = PlayerStatus.Playing;
			this.HideWait();
			otherPlayer.DisplayPlayer(newPlayer);
			this.StartGame();
		}
	}

	bool IsOfflineMode()
	{
		return GameState.isFakeRoom;
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer lPlayer)
	{
		if (!IsOfflineMode())
		{
			leavePlayer.text = otherPlayer.playerName.text;
			panelDisconnect.SetActive(true);
			isStarted = false;

            if (!isFinished)
            {
                // An unfinished match refunds twice the stake already debited. After FinishedGame
                // has paid out, nothing more is credited.
                CurrencyController.CreditBalance(2 * bet);
                OnlineMessageController.Instance.UpdateRuby(CurrencyController.GetBalance());
            }
            
			// While results are shown, the button only closes the panel (see OnCloseDisconnect)
			// instead of leaving the scene.
			if (panelFinished.activeSelf)
			{
				disconnectButtonText.text = "Close";
			}
		}
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isReading)
		{
			// Reading replaces the whole list with the writer's copy rather than merging it.
			answeredWords = new List<string>(stream.ReceiveNext().ToString().Split(','));
		}
		else
		{
			stream.SendNext(string.Join(",", answeredWords.ToArray()));
		}
	}

	[PunRPC]
	public void LockAnswer(string word)
	{
		// Can be called twice for the same word, locally and by RPC, without adding a duplicate.
		if (!answeredWords.Contains(word))
		{
			answeredWords.Add(word);
		}
	}

	[PunRPC]
	public void AddAnswer(string word, bool isMaster)
	{
		if (!correctAnswerWords.Contains(word))
		{
			correctAnswerWords.Add(word);
		}

		if (!IsOfflineMode())
		{
			if (PhotonNetwork.isMasterClient == isMaster)
			{
				myPlayer.AddAnswer(word);
			}
			else
			{
				otherPlayer.AddAnswer(word);
			}
		}
		else
		{
			if (isMaster)
			{
				myPlayer.AddAnswer(word);
			}
			else
			{
				otherPlayer.AddAnswer(word);
			}
			bot_playerTime = Time.timeSinceLevelLoad - bot_playerStartTime;
            bot_playerStartTime = Time.timeSinceLevelLoad;
		}
        
		// Remove does nothing if the word is absent, for example a word accepted by
		// CheckAnswerOnlineLevel. The client that empties the list ends the match for everyone.
		lsWord.Remove(word);
		this.wordRemain.text = lsWord.Count.ToString();
		Sound.instance.Play(Sound.Others.Match);

		if (lsWord.Count == 0)
		{
			progressRight.SetActive(false);
			if (IsOfflineMode())
			{
				this.FinishedGame();
			}
			else
			{
				view.RPC("FinishedGame", PhotonTargets.All);
			}
			isStarted = false;
		}
	}

	public void OnCloseDisconnect()
	{
		// The opponent is gone, so replay is hidden but the results stay visible.
		if (panelFinished.activeSelf)
		{
			replayButton.SetActive(false);
			panelDisconnect.SetActive(false);
		}
		else
		{
            CUtils.ShowInterstitialAd();
			SceneManager.LoadScene("Home");
		}
	}

	public void GoBack()
	{
		CUtils.ShowInterstitialAd();
		Sound.instance.PlayButton(Sound.Button.Default);
		SceneManager.LoadScene("Home");
	}

	[PunRPC]
	public void FinishedGame()
	{
		isStarted = false;
		// Both clients can send FinishedGame, from the timer and from AddAnswer, so only the first
		// call settles the match.
		if (isFinished)
		{
			return;
		}
		this.isFinished = true;

		cupObject.SetActive(true);
		this.replayWin.SetActive(false);
		this.replayLose.SetActive(false);
		winerTitle.SetActive(true);
		this.loserTitleText.text = "LOSER";
		Sound.instance.Play(Sound.Others.Win);
		if (myPlayer.score > otherPlayer.score)
		{
			// The winner's credit of twice the stake covers both players' debits from StartGame.
			CurrencyController.CreditBalance(2 * bet);
			// Online, the score is submitted by the winner, or by the master on a draw, so each
			// match is reported once.
			OnlineMessageController.Instance.SubmitScore(otherPlayer.fbId.Length > 0 ? otherPlayer.fbId : otherPlayer.Id, myPlayer.score, otherPlayer.score, CurrencyController.GetBalance());
			SetWinner(myPlayer);
			SetLoser(otherPlayer);
			if (bet > 0)
			{
				winnerRuby.gameObject.SetActive(true);
				winnerRuby.text = this.bet.ToString();
				if (IsOfflineMode())
				{
					this.rewardButton.SetActive(false);
					rewardScript.enabled = true;
				}
				else
				{
					rewardScript.enabled = false;
					this.rewardButton.SetActive(false);
				}
			}
			else
			{
				rewardScript.enabled = false;
				this.rewardButton.SetActive(false);
			}
		}
		else if (myPlayer.score < otherPlayer.score)
		{
			rewardScript.enabled = false;
			this.rewardButton.SetActive(false);
			SetWinner(otherPlayer);
			SetLoser(myPlayer);
			this.rewardButton.SetActive(false);
			winnerRuby.gameObject.SetActive(true);
			winnerRuby.text = this.bet.ToString();
			
			if (IsOfflineMode())
			{
				OnlineMessageController.Instance.SubmitScore(otherPlayer.fbId.Length > 0 ? otherPlayer.fbId : otherPlayer.Id, myPlayer.score, otherPlayer.score, CurrencyController.GetBalance());
			}
		}
		else
		{
			rewardScript.enabled = false;
			this.rewardButton.SetActive(false);
			SetWinner(myPlayer);
			SetLoser(otherPlayer);
			winnerRuby.gameObject.SetActive(false);
			winerTitle.SetActive(false);
			this.loserTitleText.text = "DRAW";
			this.cupObject.SetActive(false);


			if (IsOfflineMode() || PhotonNetwork.isMasterClient)
			{
				OnlineMessageController.Instance.SubmitScore(otherPlayer.fbId.Length > 0 ? otherPlayer.fbId : otherPlayer.Id, myPlayer.score, otherPlayer.score, CurrencyController.GetBalance());
			}
		}
		panelFinished.SetActive(true);

		if (IsOfflineMode())
		{
			// Offline, the bot decides in 5–9 s whether to replay. It accepts unless the roll
			// falls in (0.8, 0.9), about 90% of the time.
			bot_replayTime = Random.Range(0f, 4) + 5;

			float randomValue = Random.Range(0f, 1f);
			bot_replay = randomValue <= 0.8f || randomValue >= 0.9f;
		}
	}

	void SetWinner(Player player)
	{
		winnerAvatar.sprite = player.playerAvatar.sprite;
		winnerName.text = player.playerName.text;
		winnerScore.text = player.score.ToString();
	}

	void SetLoser(Player player)
	{
		loserAvatar.sprite = player.playerAvatar.sprite;
		loserName.text = player.playerName.text;
		loserScore.text = player.score.ToString();
	}

    /// <summary>
    /// Checks a word that is not in the level's list with the translation service. A valid word is
    /// scored like a listed one and, unless existed is set, is added to the level through
    /// ClientUser.AddWord. Either way the preview fades after 0.2 s.
    /// </summary>
    public IEnumerator CheckAnswerOnlineLevel(string word, TextPreview textPreview, int onlineLevelId, bool existed)
    {
        WWW www = ClientUser.GetTranslateService(word);
        yield return www;
        if (www.error == null || www.error.Length == 0)
        {
            if (ClientUser.IsValidTranslate(www.text, word))
            {
                this.SetCorrect(word, textPreview);
                if (!existed)
                {
                    yield return ClientUser.AddWord(word, 1, onlineLevelId);
                }
            }
            else
            {
                textPreview.SetWrongColor();
            }
        }
        else
        {
            textPreview.SetWrongColor();
        }
        yield return new WaitForSeconds(0.2f);
        textPreview.FadeOut();
    }

    void SetCorrect(string word, TextPreview textPreview)
    {
        // Offline, the caller is always the human, so the word is credited as master.
        if (IsOfflineMode())
        {
            this.AddAnswer(word, true);
        }
        else
        {
            view.RPC("AddAnswer", PhotonTargets.All, word, PhotonNetwork.isMasterClient || IsOfflineMode());
        }
        textPreview.SetAnswerColor();
    }

	public void CheckAnswer(TextPreview textPreview)
	{
		// Guesses are ignored before the round starts and after it ends.
		if (isStarted)
		{
			string wordInput = textPreview.GetText();
			if (answeredWords.Contains(wordInput))
			{
				textPreview.SetWrongColor();
				textPreview.FadeOut();

				myPlayer.ShowExistsWord(wordInput);
				otherPlayer.ShowExistsWord(wordInput);
			}
			else
			{
				if (IsOfflineMode())
				{
					// Locking comes before scoring so that a second submission of the same word is
					// rejected as a repeat.
					this.LockAnswer(wordInput);
				}
				else
				{
					view.RPC("LockAnswer", PhotonTargets.All, wordInput);
				}
				if (lsWord.Contains(wordInput))
				{
                    this.SetCorrect(wordInput, textPreview);
					// The player took the word the bot was aiming for. With 10 or more left, the
					// bot retargets to one of the first ten remaining words (the taken one is
					// already removed); otherwise its wait is capped at 0–4 s.
					if (bot_word == wordInput)
					{
						if (lsWord.Count >= 10)
						{
							int index = Random.Range(0, 10);
							bot_word = lsWord[index];
						}
						else
						{
							if (bot_timeToShowWord > 5)
							{
								bot_timeToShowWord = Random.Range(0, 5);
							}
						}
					}

					textPreview.FadeOut();
				}
				else
				{
					if (!GameState.onlineLevel.Validated)
					{
						StartCoroutine(CheckAnswerOnlineLevel(wordInput, textPreview, GameState.onlineLevel.OnlineLevelId, false));
					}
					else
					{
						textPreview.SetWrongColor();
						textPreview.FadeOut();
					}
				}
			}
		}
	}

	/// <summary>
	/// Countdown to the bot's replay decision. -1000 marks that the bot has accepted.
	/// </summary>
	private float bot_replayTime;
	/// <summary>
	/// bot_waitTime is the time since the bot's last answer during play, and a random 0–29 s of
	/// extra patience after the bot accepts a replay.
	/// </summary>
	private float bot_waitTime, bot_playerStartTime, bot_playerTime;
	private float bot_mind = 0.1f;
	float bot_timestart = 2;
	float bot_timeend = 50;

	private float bot_timeToShowWord;
    
	bool bot_replay = true;
	string bot_word = string.Empty;


	void FixedUpdate()
	{
		if (isFinished)
		{
			if (IsOfflineMode())
			{
				bot_replayTime -= Time.deltaTime;
				// The lower bound stops a second decision once the countdown is at the -1000
				// marker.
				if (bot_replayTime <= 0 && bot_replayTime > -100)
				{
					if (bot_replay)
					{
						// The win flag is given from the bot's side of the score.
						this.ReplayRpc(myPlayer.score < otherPlayer.score);
						bot_replayTime = -1000;
						bot_waitTime = Random.Range(0, 30);
					}
					else
					{
						isFinished = false;
						isStarted = false;
						leavePlayer.text = otherPlayer.playerName.text;
						panelDisconnect.SetActive(true);
					}
				}
                // The bot leaves if no new round starts within 45 s plus bot_waitTime after it
                // accepts. For example, a bot_waitTime of 10 means it leaves 55 s after accepting.
                if (bot_replayTime <= -1000 - 45 - bot_waitTime)
                {
                    isFinished = false;
                    isStarted = false;
                    leavePlayer.text = otherPlayer.playerName.text;
                    panelDisconnect.SetActive(true);
                }
			}
				

			return;
		}
        if (!IsOfflineMode() && !PhotonNetwork.connected)
        {
            // Losing the connection marks the match finished, which stops the round loop, and
            // shows the local player as the one who left.
            isFinished = true;
			leavePlayer.text = "YOU";
            panelDisconnect.SetActive(true);
        }
        
        if (isStarted)
		{
			if (IsOfflineMode() && !isFinished)
			{
				bot_waitTime += Time.deltaTime;

				if (bot_waitTime > bot_timeToShowWord && bot_word.Length > 0)
                {
                    answeredWords.Add(bot_word);
					this.AddAnswer(bot_word, false);

					this.InitBotAnswer();
				}
			}

			// The clock only updates after the first second.
			float timeElapsed = Time.timeSinceLevelLoad - startTime;
			if (timeElapsed > 1)
			{
				if (timeElapsed < GameState.timeOnline)
				{
					progress.transform.localScale = new Vector3(timeElapsed / (GameState.timeOnline - 0.2f), 1, 1);
					// Example: 125.4 s remaining rounds to 125, which is shown as 2:05.
					int minute = Mathf.RoundToInt(GameState.timeOnline - timeElapsed) / 60;
					int sec = Mathf.RoundToInt(GameState.timeOnline - timeElapsed) - 60 * minute;
					string seconds = sec.ToString();
					timerText.text = minute.ToString() + ":" + (seconds.Length == 1 ? "0" : string.Empty) + seconds;
				}
				else
				{
					timerText.text = "0:00";
					progressRight.SetActive(false);
					if (IsOfflineMode())
					{
						this.FinishedGame();
					}
					else
					{
						// Each client detects the timeout on its own. The isFinished guard in
						// FinishedGame absorbs the duplicate calls.
						view.RPC("FinishedGame", PhotonTargets.All);
					}
					isStarted = false;
				}
			}
		}
	}

    RewardedButton rewardScript;
    public void OnVideoClick()
    {
        // The rewarded video is worth five times the stake.
        RewardedVideoCallBack.Instance.SetCustomReward(5 * bet, null);
		rewardScript.OnClick();
		rewardButton.SetActive(false);
	}

	static MultiplayerController _Instance;
}
