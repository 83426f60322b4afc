/*
 * Runs a picture word game: each level shows pictures and empty slots, and the player fills the
 * slots from a 12-key letter board to spell the level's word. LoadLevel fetches the pack, shuffles
 * its levels and calls ShowLevel, which rebuilds slots, keys and pictures. OnLetterEnter,
 * OnDeleteLetter and ShowHint change the answers array, and each fill is followed by CheckWin.
 * NextLevel moves on or, after the last level, submits the score and opens the completed panel,
 * whose slideshow Update runs.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WordPictureController : MonoBehaviour {

	private WordPicPack pack = new WordPicPack();


	private string word;

	/// <summary>
	/// Holds one char per slot, with '\0' marking an empty slot.
	/// </summary>
	private char[] answers;

	/// <summary>
	/// True for slots filled by a hint; OnLetterEnter skips these slots, and their buttons are
	/// turned off.
	/// </summary>
	private bool[] hints;

	public GameObject sourceItem;

	public GameObject keyBoardItem;

	public GameObject letterItem;

	public GameObject hintButton;

	public GameObject hintWindow;

	public GameObject winWindow;

	public GameObject completedPanel;

	public Text hintRuby;

	public Text scoreLevel;

	public Text scoreAll;

	public Text sentence;

	public Image slideShow;

	/// <summary>
	/// The level index while playing; on the completed panel, Update reuses it as the slideshow
	/// picture index.
	/// </summary>
	private int currentIndex;

	private int indexText;

	private float time;

	private int hintCount;

	private string[] sentences;

	public GameObject hand;

	private List<GameObject> listKeyBoards = new List<GameObject>();

	private List<GameObject> listItems = new List<GameObject>();

	private List<GameObject> listLetters = new List<GameObject>();

	/// <summary>
	/// Sprites from every level shown so far; the slideshow cycles through them.
	/// </summary>
	private List<Sprite> sprites =new List<Sprite>();

	private int score;

	private float size;

	private bool isShowTut;

	// Use this for initialization
	void Start () {
		score = ClientUser.user.Score;

        sourceItem.SetActive(false);
        keyBoardItem.SetActive(false);
        letterItem.SetActive(false);
        hintWindow.SetActive(false);
        completedPanel.SetActive(false);
		hand.SetActive(false);
		hintCount = 0;
		CUtils.CloseBannerAd();
		StartCoroutine(LoadLevel());
	}
    
    IEnumerator LoadLevel()
    {
		WWW www = ClientUser.PostService("GetWordPicLevel");
		yield return www;
		// If the request fails, pack stays null and no level is shown.
		pack = null;
		size = letterItem.transform.GetComponent<RectTransform>().sizeDelta.x;
        if (www.error == null || www.error.Length == 0)
        {
			pack = JsonUtility.FromJson<WordPicPack>(www.text);
			// Each level swaps with a random one to shuffle the order.
			for(int i = 0; i < pack.levels.Count; i++)
            {
				BonusLevel temp = pack.levels[i];
				int index = Random.Range(0, pack.levels.Count);
				pack.levels[i] = pack.levels[index];
				pack.levels[index] = temp;
            }
			// Splits on CR or LF and drops empty entries, giving the slideshow sentences.
			sentences = pack.sentence.Split("\r\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			yield return ShowLevel();
		}
    }

	IEnumerator ShowLevel()
    {
		word = pack.levels[currentIndex].words[0];
        foreach (GameObject g in listKeyBoards)
        {
            Destroy(g);
        }
        foreach (GameObject g in listItems)
        {
            Destroy(g);
        }
        foreach (GameObject g in listLetters)
        {
            Destroy(g);
        }
		hintCount = 0;
		hintButton.SetActive(true);
		listKeyBoards.Clear();
        listItems.Clear();
        listLetters.Clear();
		// The board has 12 keys and the word fills the front, so the word must be at most 12
		// letters for the copy to fit.
		char[] buffer = new char[12];

		answers = new char[word.Length];

		hints = new bool[word.Length];

		word.ToCharArray().CopyTo(buffer, 0);
		List<char> lsChar = new List<char>();
		// Filler keys are drawn, with repeats allowed, from the letters A to Z not in the word, so
		// no filler duplicates a word letter.
		for(char i = 'A'; i <= 'Z'; i++)
        {
            if (!word.Contains(i.ToString()))
            {
                lsChar.Add(i);
            }
        }
        for (int i = word.Length; i < buffer.Length; i++)
        {
			int index = Random.Range(0, lsChar.Count);
			buffer[i] = lsChar[index];
		}
		
        // Swaps each key with a random position to mix word letters among the fillers.
        for (int i = 0; i < buffer.Length; i++)
        {
            char key = buffer[i];
            int index = Random.Range(0, buffer.Length);
            buffer[i] = buffer[index];
            buffer[index] = key;
        }
        for (int i = 0; i < word.Length; i++)
        {
			GameObject g = Instantiate(letterItem, letterItem.transform.parent);
			g.SetActive(true);
			g.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
			int index = i;
			g.GetComponent<Button>().onClick.AddListener(() => OnDeleteLetter(index));

			// Slots shrink for long words: up to 7 letters keep full size, and 8 to 12 letters
			// scale from 0.9 down to 0.5. For example, 10 letters with size 100 give a 70-unit
			// slot and font size 45.
			float ratio = 1f;
            if (word.Length == 8)
            {
				ratio = 0.9f;
			}
			else if (word.Length == 9)
			{
				ratio = 0.8f;
			}
			else if (word.Length == 10)
			{
				ratio = 0.7f;
			}
			else if(word.Length == 11)
			{
				ratio = 0.6f;
			}
			else if(word.Length == 12)
			{
				ratio = 0.5f;
			}

			g.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(ratio * size, ratio * size);
			g.GetComponentInChildren<TextMeshProUGUI>().fontSize = Mathf.RoundToInt(64 * ratio);
			listLetters.Add(g);
		}
		// Pictures load one at a time, and a failed one is skipped.
		for(int i = 0; i < pack.levels[currentIndex].images.Length; i++)
        {
			WWW www = ClientUser.GetWordPictureContent(pack.levels[currentIndex].images[i]);
			yield return www;
			if (www.error == null || www.error.Length == 0)
			{
				Texture2D texture = www.texture;
				Rect rect = new Rect(0, 0, texture.width, texture.height);
				GameObject item = Instantiate(sourceItem, sourceItem.transform.parent);
				item.SetActive(true);
				listItems.Add(item);
				Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
				sprites.Add(sprite);
				item.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprite;
			}
			www.Dispose();
        }

		for (int i = 0; i < buffer.Length; i++)
        {
            char key = buffer[i];
			int index = i;
			GameObject g = Instantiate(keyBoardItem, keyBoardItem.transform.parent);
			g.SetActive(true);
            g.GetComponentInChildren<TextMeshProUGUI>().text = key.ToString();
			listKeyBoards.Add(g);
			// Each key and index are captured per iteration; pressing a key fills a slot and
			// leaves the key on the board.
			g.GetComponent<Button>().onClick.AddListener(() => OnLetterEnter(key, index));
		}

		// The tutorial hand shows until the first deletion saves WORDPIC_TUT as 1.
		if(PlayerPrefs.GetInt("WORDPIC_TUT", 0) == 0)
        {
			isShowTut = true;
			hand.SetActive(true);
			Vector2 pos = RectTransformUtility.CalculateRelativeRectTransformBounds(hand.transform.parent, keyBoardItem.transform.parent).center;
			pos = pos + 50 * Vector2.one;
			ShowHand(pos, "Tap to select letter");
        }
	}

	void ShowHand(Vector2 pos, string text)
    {
		RectTransform rect = hand.transform as RectTransform;
		// Shifts the position down by half the hand's height.
		rect.anchoredPosition =  pos + new Vector2(0, -rect.rect.height / 2f);
		hand.GetComponentInChildren<Text>().text = text;
    }
	int GetHintRuby()
    {
		// The price rises by 30 for each hint used this level: 30, 60, then 90.
		return (hintCount+1) * 30;
    }
	public void ShowHint()
    {
		Sound.instance.PlayButton(Sound.Button.Default);
		hintWindow.SetActive(false);
		List<int> lstIndex = new List<int>();
		for(int i = 0; i < hints.Length; i++)
        {
			if (!hints[i])
			{
				lstIndex.Add(i);
			}
		}
		// Once every slot is hinted, nothing happens.
		if(lstIndex.Count > 0)
        {
			int price = GetHintRuby();
			
			// Too few rubies opens the shop instead of giving a hint.
			if(CurrencyController.GetBalance() < price)
            {
				DialogController.instance.ShowDialog(DialogType.Shop, DialogShow.REPLACE_CURRENT);
				return;
            }

			int index = Random.Range(0, lstIndex.Count);
			int indexValue = lstIndex[index];
			hints[indexValue] = true;
			listLetters[indexValue].GetComponentInChildren<TextMeshProUGUI>().text = word[indexValue].ToString();
			// Turning off the button and image keeps the revealed letter from being deleted.
			listLetters[indexValue].GetComponent<Button>().enabled = false;
			listLetters[indexValue].GetComponent<Image>().enabled = false;
			answers[indexValue] = word[indexValue];

			CurrencyController.DebitBalance(price);
			hintCount++;
			// Hides the hint button once every letter is revealed.
			if(hintCount == word.Length)
            {
				hintButton.SetActive(false);
            }
			if (CheckWin())
			{
				ShowWinPanel();
			}
		}
	}

	bool CheckWin()
    {
		// Empty slots hold '\0', so only a full, matching answer wins.
		string text = new string(answers);
		if(text == word)
        {
			return true;
        }
		return false;
	}

	void ShowWinPanel()
    {
		Sound.instance.Play(Sound.Others.Win);
		winWindow.SetActive(true);
		winWindow.transform.GetChild(0).GetComponent<Animator>().SetTrigger("Show");
		// The level's ruby value is added to the shown total.
		score += pack.levels[currentIndex].ruby;
		scoreLevel.text = pack.levels[currentIndex].ruby.ToString();
		scoreAll.text = score.ToString();
    }

	IEnumerator SubmitScore()
    {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		// Only the pack id is sent, and the reply is not read.
		dic.Add("lvid", pack.packid.ToString());
		WWW www = ClientUser.PostService("SubmitWordPicScore", dic);
		yield return www;
    }

	public void NextLevel()
    {
		Sound.instance.PlayButton(Sound.Button.Default);
		if (currentIndex < pack.levels.Count-1)
        {
			currentIndex++;
			winWindow.SetActive(false);
			StartCoroutine(ShowLevel());
        }
        else
        {
			// Resetting the index makes Update's slideshow start at the first picture.
			currentIndex = 0;
			// Stores the next day's date in MM/dd/yyyy form.
			CPlayerPrefs.SetString("DAILY_DATE", System.DateTime.Now.AddDays(1).ToString("MM/dd/yyyy"));
			StartCoroutine(SubmitScore());
			completedPanel.SetActive(true);
			completedPanel.transform.GetChild(0).GetComponent<Animator>().SetTrigger("Show");
		}
    }

	public void CloseHint()
    {
		Sound.instance.PlayButton(Sound.Button.Default);
		hintWindow.SetActive(false);
    }
	public void ShowHintWindow()
    {
		Sound.instance.PlayButton(Sound.Button.Default);
		hintRuby.text = GetHintRuby().ToString();
		hintWindow.SetActive(true);
		hintWindow.transform.GetChild(0).GetComponent<Animator>().SetTrigger("Show");
	}

	public void GoHome()
    {
        Sound.instance.PlayButton(Sound.Button.Default);
        CUtils.ShowInterstitialAd();
		CUtils.LoadScene("Home", true);
	}

	public void OnLetterEnter(char key, int index)
    {
        Sound.instance.PlayButton(Sound.Button.Default);
        for (int i = 0; i < answers.Length; i++)
        {
			// Fills the first empty slot not held by a hint; if none is free, the key leaves the
			// answer unchanged.
			if(answers[i] == '\0' && !hints[i])
            {
				answers[i] = key;
				listLetters[i].GetComponentInChildren<TextMeshProUGUI>().text = key.ToString();
                if (isShowTut)
                {
					Vector2 pos = RectTransformUtility.CalculateRelativeRectTransformBounds(hand.transform.parent, listLetters[i].transform).center;
					ShowHand(pos, "Tap to remove");
				}
				break;
			}
        }

		if (CheckWin())
		{
			ShowWinPanel();
		}
	}

    public void OnDeleteLetter(int i)
    {
        Sound.instance.PlayButton(Sound.Button.Default);
        // Only non-hinted slots reach here, because hinted slots have their button turned off.
        answers[i] = '\0';
		listLetters[i].GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
        if (isShowTut)
        {
			isShowTut = false;
			hand.SetActive(false);
			PlayerPrefs.SetInt("WORDPIC_TUT", 1);
			PlayerPrefs.Save();
		}
    }

    void Update()
    {
		if (completedPanel.activeSelf)
		{
			// At the start of each 3-second cycle, the next sentence and picture are shown, and
			// the two indexes wrap to 0 separately.
			if(time <= 0)
            {
				sentence.text = sentences[indexText];
				slideShow.sprite = sprites[currentIndex];
            }
			time += Time.deltaTime;
			if(time >= 3)
            {
				time = 0;
				indexText++;
				currentIndex++;
				if(currentIndex >= sprites.Count)
                {
					currentIndex = 0;
                }
				if(indexText >= sentences.Length)
                {
					indexText = 0;
				}
            }
		}
    }
}
