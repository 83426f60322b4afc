/*
 * Runs the daily challenge, where the player makes words from a letter pan until their points
 * reach a server-set target, over up to five tasks a day. GetChallenge fetches the day's tasks and
 * loads the first one not completed; LoadLevel fills the pan, and ShowInstruction shows the
 * allowed lengths and their points. CheckAnswer scores words from the task's list at once and
 * sends others to CheckAnswerOnline. AddAnswer adds points and, at the target, credits rubies,
 * reports completion through StartSendCompleted and, after Animate, shows the task panel. The step
 * field gates input across these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DailyChallengeController : MonoBehaviour
{
    private static DailyChallengeController _Instance;

    private int score;

    private int targetScore;

    public RectTransform wordRegion;

    List<LineWord> lines = new List<LineWord>();

    private float cellSize = 80;

    public GameObject taskPanel;

    public GameObject disconnectPanel;

    List<GameObject> listObject = new List<GameObject>();

    private int currentIndex = -1;

    private ChallengeData data;

    public GameObject instructionText;


    public GameObject[] progressValue;

    public Text progressText;


    public Text bonusText;

    public Text taskNumber;

    /// <summary>
    /// The value is 0 while the instructions show, 1 once the first word is tried and 2 after the
    /// target is reached; at 2, no further answers count.
    /// </summary>
    private byte step = 0;

    List<string> lsWord = new List<string>();

    List<string> lsSelectedWord = new List<string>();



    public RectTransform homeButton;

    public RectTransform contiueButton;

    public Image[] progress;

    /// <summary>
    /// The shortest and longest word lengths for the task, set by ShowInstruction from its type.
    /// </summary>
    private int fromLen;

    private int toLen;

    public static DailyChallengeController Instance
    {
        get { return _Instance; }
    }
    void Awake()
    {
        _Instance = this;
        GameState.gameMode = GameMode.Challenge;
        StartNewGame();
        CUtils.CloseBannerAd();
    }
    void StartNewGame()
    {
        disconnectPanel.SetActive(false);
        instructionText.SetActive(false);
        StartCoroutine(GetChallenge());
        taskPanel.SetActive(false);

    }
    /// <summary>
    /// Reports the day's progress, and the ruby value is whatever the caller passes; AddAnswer
    /// passes the balance after crediting. Only a successful reply enables the continue button.
    /// </summary>
    public IEnumerator StartSendCompleted(int ruby)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();

        dic.Add("day", ClientUser.date);
        dic.Add("ruby", ruby.ToString());
        if(data.challs[currentIndex].IsCompleted)
        dic.Add("challid", data.challs[currentIndex].ChallengeId.ToString());

        WWW w = ClientUser.PostService("SetChallenge", dic);
        yield return w;
        if (w.error == null || w.error.Length == 0)
        {
            contiueButton.GetComponent<Button>().enabled = true;
        }

    }
    IEnumerator GetChallenge()
    {

        Dictionary<string, string> dic = new Dictionary<string, string>();

        dic.Add("day", ClientUser.date);
        // After a finished task, its id goes along with the fetch; on the first fetch, data is
        // null and no id is sent.
        if(data != null && currentIndex >= 0 && data.challs[currentIndex].IsCompleted)
        {
            dic.Add("challid", data.challs[currentIndex].ChallengeId.ToString());
        }
        WWW w = ClientUser.PostService("GetChallenge",dic);

        yield return w;

        if(w.error == null || w.error.Length == 0)
        {
            data = JsonUtility.FromJson<ChallengeData>(w.text);
            if (data != null && data.challs != null && data.challs.Length > 0)
            {
                // Picks the first task not completed; if all are completed, nothing is loaded.
                for (int i = 0; i < data.challs.Length; i++)
                {
                    if (!data.challs[i].IsCompleted)
                    {
                        currentIndex = i;
                        LoadLevel();
                        break;
                    }
                }

            }
        }
        else
        {
            // RetryButtonClick hides this panel and fetches again.
            disconnectPanel.SetActive(true);
        }
    }

    void ShowInstruction()
    {
        // Type 1 allows 2 to 4 letters, type 2 allows 3 to 5 and type 3 allows 4 to 5; any other
        // type keeps the lengths and target of the previous task.
        byte type = data.challs[currentIndex].CType;
        if(type == 1)
        {
            fromLen = 2;
            toLen = 4;
            targetScore = (int)data.challs[currentIndex].Target;
            
        }
        else if(type == 2)
        {
            fromLen = 3;
            toLen = 5;
            targetScore = (int)data.challs[currentIndex].Target;
        }
        else if(type == 3)
        {
            fromLen = 4;
            toLen = 5;
            targetScore = (int)data.challs[currentIndex].Target;
            
        }
        score = 0;
        progressText.text = score.ToString() + "/" + targetScore;
        // The task count is shown out of a fixed five.
        taskNumber.text = (currentIndex + 1).ToString() + "/" + "5";

        // Each allowed length gets one label and one placeholder line; for example, type 2 gives
        // rows for 3, 4 and 5 letters worth 20, 30 and 40 points.
        for (int i = fromLen; i <= toLen; i++)
        {
            GameObject instruction = Instantiate(instructionText, wordRegion);
            instruction.GetComponentInChildren<Text>().text = "Word " + i + " characters:" + ((i - 1) * 10).ToString() + " points";
            instruction.transform.localPosition = Vector3.zero;
            instruction.SetActive(true);
            listObject.Add(instruction);

            LineWord line = Instantiate<LineWord>(MonoUtils.instance.lineWord);
            // The placeholder is i letters cut from a run of A's, so only its length matters.
            line.answer = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA".Substring(0, i);
            line.cellSize = cellSize;
            line.SetLineWidth();
            line.Build();
            line.transform.SetParent(wordRegion);
            line.transform.localScale = Vector3.one;
            line.transform.localPosition = new Vector3(0, 0, 0);
            lines.Add(line);
            listObject.Add(line.gameObject);
        }

        bonusText.text = data.challs[currentIndex].Ruby.ToString();
        step = 0;
    }

    /// <summary>
    /// Destroys every shown row, instructions and answers alike, and drops the LineWord list.
    /// </summary>
    void ClearState()
    {
        foreach (GameObject g in listObject)
        {
            Destroy(g);
        }
        listObject.Clear();
        lines = new List<LineWord>();
    }

    void LoadLevel()
    {
        ClearState();
        lines = new List<LineWord>();
        Pan.instance.Load(data.challs[currentIndex].Word);
        Pan.instance.Shuffle();
        // The accepted words for the task arrive as one comma-separated string.
        lsWord = new List<string>(data.challs[currentIndex].Words.Split(','));
        lsSelectedWord.Clear();
        // The progress bar parts stay hidden until the first scored word.
        progressValue[0].SetActive(false);
        progressValue[1].SetActive(false);
        progressValue[2].SetActive(false);
        ShowInstruction();
    }

    void AddAnswer(string answer)
    {
        lsSelectedWord.Add(answer);
        LineWord line = Instantiate<LineWord>(MonoUtils.instance.lineWord);
        line.answer = answer.ToUpper();
        line.cellSize = cellSize;
        line.SetLineWidth();
        line.Build();
        line.transform.SetParent(wordRegion);
        line.ShowAnswer(false);
        line.transform.localScale = Vector3.one;
        line.transform.localPosition = new Vector3(0, 0, 0);
        lines.Add(line);
        listObject.Add(line.gameObject);
        // A word scores ten points per letter beyond the first; for example, a 5-letter word gives
        // 40.
        score += ((answer.Length - 1) * 10);
        progressValue[0].SetActive(true);
        progressValue[1].SetActive(true);
        // The bar is stretched to score over target; for example, 60 of 100 gives 0.6. Animate
        // sets it to full once the target is met.
        progressValue[1].transform.localScale = new Vector3(score/(float)targetScore, 1, 1);
        progressText.text = score.ToString() + "/" + targetScore;

        // Reaching the target locks input through step 2. It also marks the task completed
        // locally, so the next GetChallenge sends its id.
        if (score >= targetScore)
        {
            step = 2;
            CurrencyController.CreditBalance(data.challs[currentIndex].Ruby);
            data.challs[currentIndex].IsCompleted = true;
            StartCoroutine(StartSendCompleted(CurrencyController.GetBalance()));

        }
        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        // The avatar animates toward the newest line; on completion, a one-second wait comes
        // before the task panel.
        PlayerAvatar.Instance.PlayAnimation(lines[lines.Count - 1].gameObject.transform.position, score >= targetScore);
        if (score >= targetScore)
        {
            progressValue[2].SetActive(true);
            progressValue[1].transform.localScale = Vector3.one;
            yield return new WaitForSeconds(1);
            FinishedGame();
        }
    }

    void FinishedGame()
    {
        // Index 4 is the fifth and last task, so only Home remains, moved to the centre.
        if(currentIndex == 4)
        {
            contiueButton.gameObject.SetActive(false);
            homeButton.anchoredPosition = new Vector2(0, homeButton.anchoredPosition.y);
        }
        Sound.instance.Play(Sound.Others.Win);
        taskPanel.SetActive(true);
        // Marks tasks 0 through the current one as done in the header.
        for (int i = 0; i <= currentIndex; i++)
        {
            progress[i].color = Color.white;
        }
    }

    public void ContinueButton()
    {
        Sound.instance.PlayButton(Sound.Button.Default);

        // Fetching again sends the finished task's id and loads the next open task.
        StartNewGame();
    }

    public void HomeButton()
    {
        Sound.instance.PlayButton(Sound.Button.Default);
        CUtils.ShowInterstitialAd();
        SceneManager.LoadScene("Home");
    }

    public void RetryButtonClick()
    {
        Sound.instance.PlayButton(Sound.Button.Default);

        disconnectPanel.SetActive(false);
        StartCoroutine(GetChallenge());
    }

    /// <summary>
    /// Checks a word that is not in the local list through the translate service. The result
    /// arrives later, after CheckAnswer has already returned false for that word.
    /// </summary>
    public IEnumerator CheckAnswerOnline(string word, TextPreview textPreview, bool isExisted)
    {
        WWW www = ClientUser.GetTranslateService(word);

        yield return www;

        if (www.error == null || www.error.Length == 0)
        {
            // The task may have ended, or the word been taken, while the check was on its way.
            if (step != 2 && !lsSelectedWord.Contains(word) && ClientUser.IsValidTranslate(www.text, word))
            {
                AddAnswer(word);
                Sound.instance.Play(Sound.Others.Match);

                textPreview.SetValidColor();


                if (!isExisted)
                {
                    // When isExisted is false, as CheckAnswer passes it, an accepted word is sent
                    // with the challenge id.
                    yield return ClientUser.AddWord(word, 0, data.challs[currentIndex].ChallengeId);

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
        textPreview.FadeOut();

    }
    /// <summary>
    /// Returns true only for a word accepted at once from the task's list; online checks and
    /// rejections return false.
    /// </summary>
    public bool CheckAnswer(TextPreview textPreview)
    {
        if (step == 2)
        {
            return false;
        }
        // The first attempt removes the instruction rows.
        if (step == 0)
        {
            step = 1;
            ClearState();
        }

        string word = textPreview.GetText();

        if (!lsSelectedWord.Contains(word))
        {
            // Only the lower length bound is checked here; longer words go on to the list and
            // online checks.
            if (word.Length < fromLen)
            {
                Toast.instance.ShowMessage("You have to select word from " + fromLen + " to " + toLen + " characters!", 1f);
                textPreview.SetWrongText("INVALID LENGTH");
                textPreview.FadeOut();
                return false;
            }


            if (lsWord.Contains(word))
            {
                AddAnswer(word);
                Sound.instance.Play(Sound.Others.Match);

                textPreview.SetValidColor();
                textPreview.FadeOut();
                return true;
            }



            else
            {

                // An online check is made only when the task is not marked Validated and
                // ClientUser.IsNotValid does not reject the word.
                if (!data.challs[currentIndex].Validated && !ClientUser.IsNotValid(word))
                {
                    StartCoroutine(CheckAnswerOnline(word, textPreview, false));
                }
                else
                {
                    textPreview.SetWrongColor();
                    textPreview.FadeOut();
                }
            }
        }
        else
        {
            // A word already found is shown as existing and scores nothing.
            textPreview.SetExistColor();
            textPreview.FadeOut();
        }
        return false;
    }
}
