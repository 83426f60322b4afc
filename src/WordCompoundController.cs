/*
 * Runs a timed matching round over the current bonus pack. Each level in the pack gets one drop
 * target, and each of its images becomes a draggable tile named "level,image"; the tiles are
 * shuffled and downloaded one by one. Play starts only after every download finishes. The player
 * drags tiles onto targets, and a target whose two tiles share a level locks them and reveals that
 * level's first word. The round ends in a win when every tile is locked or, failing that, when the
 * summed level times run out; either way the solved level ids are posted before the result panel
 * appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Start, MousePointerDown, MousePointerUp and the retry and continue handlers are its entry
/// points. They share the matrix, itemDrops and lsCorrect state, which LoadLevel rebuilds for each
/// round.
/// </summary>
public class WordCompoundController : MonoBehaviour {

    /// <summary>
    /// Pack whose levels drive the round. It is replaced only by LoadNewGame, just before LoadLevel
    /// rebuilds everything from it.
    /// </summary>
    private BonusPack pack;

    // Use this for initialization
    void Start () {
        // The pack is read here, and again by LoadNewGame when a new one arrives.
        pack = GameState.bonusPack;
        // The two templates stay hidden and are only cloned, so they never take part in hit tests.
        destItem.SetActive(false);
        srcItem.SetActive(false);
        winPanel.SetActive(false);
        losePanel.SetActive(false);
        container.gameObject.SetActive(false);
       
        // The instructions are shown once; closing them stores the flag and starts the round, so
        // later visits go straight to LoadLevel.
        if (CPlayerPrefs.GetBool(COMPOUND_INS, false))
        {
            howToPlay.SetActive(false);
            LoadLevel();
        }
        else
            ShowHowToPlay();
        
    }

    void ShowHowToPlay()
    {

        howToPlay.SetActive(true);
    }

    public void OnCloseHowToPlay()
    {
        Sound.instance.PlayButton(Sound.Button.Default);
        howToPlay.SetActive(false);
        CPlayerPrefs.SetBool(COMPOUND_INS, true);
        LoadLevel();
    }

    /// <summary>
    /// Builds a round from pack. It clears the tiles and targets of any previous round, lays out
    /// one target per level, sums each level's time and ruby, and queues the shuffled tiles for
    /// LoadImages, which is the step that switches the game to Playing.
    /// </summary>
    void LoadLevel()
    {
        container.gameObject.SetActive(true);
        time = 0;
        totalTime = 0;
        // The fitter is left on while tiles are added and is turned off in LoadImages once all of
        // them exist, which fixes the layout that drag positions rely on.
        srcItem.transform.parent.GetComponent<ContentSizeFitter>().enabled = true;
        // Rows for a two-column grid: 5 levels gives ceil(2.5) = 3 rows, and 0 levels gives 0.
        int rowNumber = Mathf.CeilToInt(pack.levels.Count / 2f);
        ruby = 0;
        progressEnd.gameObject.SetActive(false);
        //DestroyList
        foreach (RectTransform des in destItems)
            Destroy(des.gameObject);
        foreach (RectTransform src in srcItems)
            Destroy(src.gameObject);
        // Clones from the last round are destroyed above, and the lists are emptied so that hit
        // tests and CheckWin count only the new round's items.
        destItems.Clear();
        srcItems.Clear();

        matrix = new Dictionary<int, List<string>>();
        itemDrops = new Dictionary<string, int>();
        lsCorrect = new List<string>();

        for (int i = 0; i < pack.levels.Count; i++)
        {
            GameObject dest = Object.Instantiate(destItem, destItem.transform.parent);
            dest.gameObject.SetActive(true);
            dest.name = i.ToString();
            RectTransform rect = dest.transform as RectTransform;
            destItems.Add(rect);
            // Even indices go left and odd go right. With 3 levels (rowNumber 2), target 0 sits at
            // x = -0.5w, y = +1h and target 2 at x = -0.5w, y = 0, relative to the template.
            int rowIndex = i / 2;
            int columnIndex = i % 2;
            // Target names are their level index as text; CanConnect, MousePointerUp and
            // ShowOneAnswer parse that name back into an index.
            rect.anchoredPosition = (destItem.transform as RectTransform).anchoredPosition + new Vector2((columnIndex - 0.5f) * rect.rect.width, (-rowIndex + rowNumber / 2f) * rect.rect.height);

            totalTime += pack.levels[i].time;
            ruby += pack.levels[i].ruby;
            matrix[i] = new List<string>();

            
        }

        rubyText.text = ruby.ToString();

        //Shuffle src items
        List<int[]> srcInfo = new List<int[]>();
        // Each entry of srcInfo is {level index, image index}, and a new tile is created for each
        // one. The list is then shuffled, so the tile at position i gets whichever pair ends up at
        // position i.
        for (int i = 0; i < pack.levels.Count; i++)
        {
            for (int j = 0; j < pack.levels[i].images.Length; j++)
            {
                srcInfo.Add(new int[] { i, j });

                GameObject src = Object.Instantiate(srcItem, srcItem.transform.parent);
                src.SetActive(true);
                srcItems.Add(src.transform as RectTransform);
            }
        }

        // Each position swaps with a random position anywhere in the list, so the tiles' level
        // order is mixed before loading.
        for (int i = 0; i < srcInfo.Count; i++)
        {
            int randomIndex = Random.Range(0, srcInfo.Count);
            int[] temp = srcInfo[randomIndex];
            srcInfo[randomIndex] = srcInfo[i];
            srcInfo[i] = temp;
        }
        Sound.instance.Play(Sound.Others.NewWord);
        StartCoroutine(LoadImages(srcInfo));

        
    }

    /// <summary>
    /// Downloads the images one at a time, waiting for each before the next. A failed download
    /// leaves that tile without a sprite, but it still gets its name and counts toward the win.
    /// </summary>
    IEnumerator LoadImages(List< int[]> list)
    {
        
        for (int i = 0; i < list.Count; i++)
        {
            int[] arr = list[i];
            int a = arr[0];
            int b = arr[1];
            Sound.instance.Play(Sound.Others.ItemAppear);
            WWW www = ClientUser.GetCompoundContent(pack.levels[a].images[b]);
            yield return www;
            // Every tile is named "level,image", whether its image loads or not; the comma parsing
            // elsewhere depends on that format.
            srcItems[i].name = a + "," + b;
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D texture = www.texture;
                Rect rect = new Rect(0, 0, texture.width, texture.height);
                srcItems[i].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = Sprite.Create(texture, rect, new Vector2(0.5f,0.5f));
            }
            www.Dispose();
        }

        srcItem.transform.parent.GetComponent<ContentSizeFitter>().enabled = false;
        // Until this point gameStatus is not Playing, so the pointer handlers and Update ignore
        // input while images load.
        gameStatus = GameStatus.Playing;
    }

    /// <summary>
    /// Centre of a RectTransform in container-local coordinates, wherever it sits in the hierarchy.
    /// This lets dropped tiles nested inside target slots still be hit-tested.
    /// </summary>
    Vector2 GetPointPosition(RectTransform point)
    {
        return RectTransformUtility.CalculateRelativeRectTransformBounds(container, point).center;
    }

    /// <summary>
    /// Edge-inclusive box test around that centre, using sizeDelta as width and height.
    /// </summary>
    bool PointInObject(RectTransform rect, Vector2 point)
    {
        Vector2 pos = GetPointPosition(rect);
        Vector2 size = rect.sizeDelta;

        if (pos.x - size.x / 2 <= point.x &&
            pos.y - size.y / 2 <= point.y &&
            pos.x + size.x / 2 >= point.x &&
            pos.y + size.y / 2 >= point.y)
            return true;
        return false;
    }


    RectTransform GetMouseOverObject(bool isSource)
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, Input.mousePosition, Camera.main, out pos);
        return GetObjectAtPoint(pos, isSource);
    }

    /// <summary>
    /// Returns the first item in list order whose box holds pos, or null; only tiles or only
    /// targets are searched.
    /// </summary>
    RectTransform GetObjectAtPoint(Vector2 pos, bool isSource)
    {
        if(isSource)
        {
            foreach (RectTransform rect in srcItems)
            {
                if (PointInObject(rect, pos))
                    return rect;
            }
        }
        else
        {
            foreach (RectTransform rect in destItems)
            {
                if (PointInObject(rect, pos))
                    return rect;
            }
        }

        return null;
    }

    /// <summary>
    /// Maps a target index to the names of the tiles currently dropped on it, with at most two per
    /// target.
    /// </summary>
    Dictionary<int, List<string>> matrix;
    /// <summary>
    /// Last target each tile was dropped on, keyed by tile name. MousePointerUp uses it to take the
    /// tile off that target before placing it again.
    /// </summary>
    Dictionary<string, int> itemDrops = new Dictionary<string, int>();
    /// <summary>
    /// Names of tiles locked in correct pairs; they can no longer be picked up, and their count
    /// decides the win.
    /// </summary>
    List<string> lsCorrect = new List<string>();
    int ruby;
    /// <summary>
    /// Tile being dragged, or null when nothing is held.
    /// </summary>
    RectTransform currentItem;
    public Color correctColor = Color.yellow;
    public Color missColor = Color.red;

    public void MousePointerDown()
    {
        if (gameStatus != GameStatus.Playing) return;
        RectTransform rect = GetMouseOverObject(true);
        // Tiles already dropped on a target are still in srcItems, so they can be picked up again
        // unless they are locked.
        if (rect != null && !lsCorrect.Contains(rect.gameObject.name))
        {
            currentItem = rect;
            // Moving the tile under container with centred anchors makes its anchoredPosition
            // match the container-local point that Update writes to it.
            currentItem.parent = container;
            currentItem.anchorMin = new Vector2(0.5f, 0.5f);
            currentItem.anchorMax = new Vector2(0.5f, 0.5f);
        }    
    }

    /// <summary>
    /// A target accepts a tile only while it holds fewer than two.
    /// </summary>
    bool CanConnect(RectTransform rect)
    {
        int index = int.Parse(rect.gameObject.name);
        return matrix[index].Count < 2;
    }

    /// <summary>
    /// Commits a drag. The tile is first removed from the target it was on, so dropping it back on
    /// the same target still finds room. It then either joins a target with room or returns to the
    /// source list.
    /// </summary>
    public void MousePointerUp()
    {

        if (currentItem != null)
        {
            Sound.instance.PlayButton();
            RectTransform rect = GetMouseOverObject(false);
            if (itemDrops.ContainsKey(currentItem.name))
                matrix[itemDrops[currentItem.name]].Remove(currentItem.name);
            if (rect != null && CanConnect(rect))
            {
                int index = int.Parse(rect.name);
                matrix[index].Add(currentItem.name);

                itemDrops[currentItem.name] = index;
                // Child(1).GetChild(0) and GetChild(1) are the target's two slots. The tile takes
                // the second slot only when the first already holds a different tile.
                if (rect.transform.GetChild(1).GetChild(0).childCount == 1 && rect.transform.GetChild(1).GetChild(0).GetChild(0).name != currentItem.name)
                    currentItem.parent = rect.transform.GetChild(1).GetChild(1);
                else
                    currentItem.parent = rect.transform.GetChild(1).GetChild(0);
                currentItem.anchoredPosition = Vector3.zero;

                // The && chain runs CheckOnItem, with its locking and animation, only when the
                // target is full, and checks the win only after a correct pair.
                if(matrix[index].Count == 2 && CheckOnItem(rect.name) && CheckWin())
                {
                    FinishedGame(true);
                }
                  
            }
            else
            {
                // The tile returns to the source list but stays in itemDrops; the matrix entry was
                // already removed above.
                currentItem.parent = srcItem.transform.parent;
            }

            currentItem = null;
        }
    }

    /// <summary>
    /// A target is correct when it has at least two tiles and all of them share the level before
    /// the comma. For example, "3,0" and "3,1" pass, while "3,0" and "1,2" fail. A passing pair is
    /// locked and revealed.
    /// </summary>
    bool CheckOnItem(string destValue)
    {
        List<string> values = matrix[int.Parse(destValue)];
        bool isOk = true;
        if (values.Count < 2) isOk = false;
        else
        {
            string value = values[0].Split(',')[0];
            foreach (string s in values)
            {
                if (s.Split(',')[0] != value)
                    isOk = false;
            }
        }

        if (isOk)
        {
            lsCorrect.AddRange(values);
            StartCoroutine(ShowOneAnswer(destValue, values[0]));
        }

        return isOk;

      
    }

    /// <summary>
    /// Shows the level's first word on the target's text child. The slot images flash yellow and
    /// white six times at 0.08 s, the slots are hidden, and the word then scales up from 0 to 1 in
    /// steps of 0.2.
    /// </summary>
    IEnumerator ShowOneAnswer(string key, string value)
    {
        int idx = int.Parse(key);
        GameObject obj = destItems[idx].GetChild(0).gameObject;
        obj.SetActive(true);
        Sound.instance.Play(Sound.Others.ItemAppear);
        obj.transform.localScale = Vector3.zero;
        string[] arrIndex = value.Split(',');
        obj.GetComponent<Text>().text = pack.levels[int.Parse(arrIndex[0])].words[0];
        obj.GetComponent<Text>().color = correctColor;

       Image[] images =  destItems[idx].GetChild(1).GetComponentsInChildren<Image>();
        for (int i =0; i< 6; i++)
        {
            for(int j = 0; j < images.Length; j++)
            {
                images[j].color = i % 2 == 0 ? Color.yellow : Color.white;
            }

            yield return new WaitForSeconds(0.08f);
        }

        destItems[idx].GetChild(1).gameObject.SetActive(false);
        for (int i = 0; i <= 5; i++)
        {
            obj.transform.localScale = i/5f * Vector3.one;
            yield return new WaitForSeconds(0.08f);
        }
    }

    /// <summary>
    /// True once locked tiles number at least the total tile count, meaning every tile is in a
    /// correct pair.
    /// </summary>
    bool CheckWin()
    {
        if (lsCorrect.Count < srcItems.Count) return false;
        return true;
    }

    /// <summary>
    /// The score is posted before the panel appears, and this happens on a loss too.
    /// </summary>
    IEnumerator ShowLoseAnimation()
    {
        yield return SubmitScore();
        yield return new WaitForSeconds(0.5f);
        losePanel.SetActive(true);
        losePanel.GetComponentInChildren<Animator>().SetTrigger("Show");
        Sound.instance.Play(Sound.Others.Lose);
    }

    IEnumerator ShowWinAnimation()
    {
        yield return SubmitScore();
        yield return new WaitForSeconds(0.2f);
        winPanel.SetActive(true);
        winPanel.GetComponentInChildren<Animator>().SetTrigger("Show");
        Sound.instance.Play(Sound.Others.Win);
    }


    /// <summary>
    /// Marks the round Finished, which stops Update and input. A timeout passes false, so the win
    /// is rechecked here. Ruby is credited only on a win.
    /// </summary>
    void FinishedGame(bool ischecked = false)
    {
        gameStatus = GameStatus.Finished;

        Music.instance.Stop();
        if (ischecked || CheckWin())
        {
            CurrencyController.CreditBalance(ruby);
            StartCoroutine(ShowWinAnimation());
        }
            
        else
            StartCoroutine(ShowLoseAnimation());
    }

    /// <summary>
    /// Posts the ids of solved levels as a comma-joined "lsid" field. For example, locked "2,0",
    /// "2,1", "0,1" and "0,0" give the distinct indices 2 and 0, so the ids of those two levels are
    /// sent.
    /// </summary>
    IEnumerator SubmitScore()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        List<int> lsIndex = new List<int>();
        foreach(string s in lsCorrect)
        {
            int temp = int.Parse(s.Split(',')[0]);
            if (!lsIndex.Contains(temp))
                lsIndex.Add(temp);
        }

        List<string> lsId = new List<string>();
        foreach(int i in lsIndex)
        {
            lsId.Add(pack.levels[i].id.ToString());
        }

        dic.Add("lsid", string.Join(",",lsId.ToArray()));
        WWW www = ClientUser.PostService("SubmitWordCompoundScore", dic);
        yield return www;
    }

    /// <summary>
    /// Replaces pack and rebuilds the round only if a bonus pack is available after the request;
    /// otherwise the screen stays as it is.
    /// </summary>
    IEnumerator LoadNewGame()
    {
        yield return ClientUser.LoadBonusLevel(true);
        if (GameState.bonusPack != null)
        {
            pack = GameState.bonusPack;
            LoadLevel();
        }
    }

    public void OnRetry_Click()
    {
        Sound.instance.PlayButton();
        // Registers OnVideoRewarded as the callback before the lose panel's rewarded button is
        // triggered, so the new round starts only once the reward is granted.
        RewardedVideoCallBack.Instance.SetCustomReward(-1, OnVideoRewarded);
        losePanel.GetComponent<RewardedButton>().OnClick();
    }

    public void OnVideoRewarded(object sender, GoogleMobileAds.Api.Reward e)
    {
        losePanel.SetActive(false);
        StartCoroutine(LoadNewGame());
    }

    /// <summary>
    /// Music was stopped in FinishedGame and is restarted before the next scene loads.
    /// </summary>
    public void OnContinueLevel_Click()
    {
        Sound.instance.PlayButton();
        Music.instance.Play();
        CUtils.LoadScene(GameState.nextScene);
    }

    public void OnHome_Click()
    {
        Sound.instance.PlayButton();
        CUtils.LoadScene("Home");
    }

    // Update is called once per frame
    void Update () {
        // Runs only while Playing, which also stops the timer once FinishedGame has run.
        if (gameStatus != GameStatus.Playing) return;
        if (currentItem != null)
        {
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(container, Input.mousePosition, Camera.main, out pos);
            // While dragging, a target with room that does not already list this tile previews the
            // drop by snapping the tile into a slot. The matrix changes only in MousePointerUp.
            RectTransform over = GetObjectAtPoint(pos, false);
            if (over != null && CanConnect(over))
            {
                int index = int.Parse(over.gameObject.name);
                // If this target already lists the tile, its position is left unchanged this
                // frame.
                if (!matrix[index].Contains(currentItem.name))
                {
                    currentItem.anchorMin = new Vector2(0.5f, 0.5f);
                    currentItem.anchorMax = new Vector2(0.5f, 0.5f);
                    if (over.transform.GetChild(1).GetChild(0).childCount == 1 && over.transform.GetChild(1).GetChild(0).GetChild(0).name != currentItem.name)
                        currentItem.parent = over.transform.GetChild(1).GetChild(1);
                    else
                        currentItem.parent = over.transform.GetChild(1).GetChild(0);
                    currentItem.anchoredPosition = Vector3.zero;
                }
            }
            else
            {
                // Away from any open target, the tile follows the pointer in container space.
                currentItem.parent = container;

                currentItem.anchorMin = new Vector2(0.5f, 0.5f);
                currentItem.anchorMax = new Vector2(0.5f, 0.5f);

                currentItem.anchoredPosition = pos;
            }
        }


        if (time < totalTime)
        {
            time += Time.deltaTime;
            // Bar fill is elapsed over total: 15 s of 60 gives 0.25. If every level's time is 0,
            // the branch below ends the round on the first Playing frame.
            progressValue.localScale = new Vector3(time /(totalTime ), 1, 1);
        }

        progressTime.text = Mathf.RoundToInt(totalTime - time).ToString();
        if(time >= totalTime)
        {
            if (currentItem != null) MousePointerUp();
            progressTime.text = "0";
            progressEnd.gameObject.SetActive(true);
            // The drop above may already have won and left Playing; FinishedGame runs once.
            if (gameStatus == GameStatus.Playing) FinishedGame();
        }
    }

    /// <summary>
    /// PlayerPrefs key recording that the instructions have been closed once.
    /// </summary>
    private const string COMPOUND_INS = "COMPOUND_INS";

    public GameObject destItem;

    public GameObject srcItem;

    /// <summary>
    /// Reference rectangle for every pointer conversion and hit test.
    /// </summary>
    public RectTransform container;

    GameStatus gameStatus;

    public Transform progressValue;
    public Transform progressEnd;
    public Text progressTime;

    /// <summary>
    /// Elapsed and allowed seconds, reset in LoadLevel; totalTime is the sum of the pack's level
    /// times.
    /// </summary>
    float time;
    float totalTime;

    public Text rubyText;
    public GameObject winPanel;
    public GameObject losePanel;
    public GameObject howToPlay;

    List<RectTransform> destItems = new List<RectTransform>();
    List<RectTransform> srcItems = new List<RectTransform>();
}
