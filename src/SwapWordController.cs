/*
 * Runs timed bonus levels in which the words of a level are stacked as rows and letters are
 * swapped up and down until each row spells a word. InitLevel copies the level's words into matrix
 * and swaps the first two rows in half of the columns, while FindNearestCell always pairs a tile
 * with the one below or above. Solving a level adds a point and the level's ruby to the totals,
 * plays FinishAnimation, credits the ruby and calls NextLevel. Running out of time calls NextLevel
 * with no reward, and after the last level the win panel shows the totals.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SwapWordController : GridController
{
    private string[] words;
    /// <summary>
    /// Index into GameState.bonusPack.levels, reset to 0 in Start.
    /// </summary>
    private int currentLevel;
    /// <summary>
    /// totalTime is the level's limit in seconds and time the seconds spent so far; Update fills
    /// the progress bar by their ratio.
    /// </summary>
    private float totalTime;
    private float time;
    /// <summary>
    /// Reward for the current level, added to totalRuby and to the currency balance when the level
    /// is solved.
    /// </summary>
    private int ruby;
    public Text levelText;
    public Text rubyText;
    public Text totalRubyText;
    public Text totalScoreText;
    public Transform progressValue;
    public Transform progressEnd;
    public GameObject winPanel;
    private int totalScore;
    private int totalRuby;

    protected override void Start()
    {
        currentLevel = 0;
        int balance = CurrencyController.GetBalance();
        rubyText.text = balance.ToString();
        winPanel.SetActive (false);
        base.Start();
    }

    void InitLevel()
    {
        time = 0;
        ruby = GameState.bonusPack.levels [currentLevel].ruby;
        totalTime = GameState.bonusPack.levels [currentLevel].time;
        words = GameState.bonusPack.levels [currentLevel].words;
        // Rows come from the word count and columns from the first word's length, so every word
        // needs at least that many letters, and the level needs at least two words for the swaps
        // below.
        ROWS = words.Length;
        COLS = words[0].Length;
        matrix = new char[ROWS, COLS];
        for (int row = 0; row < ROWS; ++row)
        {
            for (int col = 0; col < COLS; ++col)
            {
                matrix[row, col] = words[row][col];
            }
        }

        // COLS/2 distinct columns are scrambled, so a five-letter level swaps rows 0 and 1 in two
        // columns. Each picked column leaves the list, so no column is swapped twice and put back
        // in order.
        int swapsLeft = COLS/2;
        System.Collections.Generic.List<int> columns = new System.Collections.Generic.List<int>();
        for (int i = 0; i < COLS; i++)
            columns.Add(i);
        while (swapsLeft > 0)
        {
            int index = UnityEngine.Random.Range(0, columns.Count);
            int col = columns[index];
            columns.RemoveAt(index);
            char tmp = matrix[0, col];
            matrix[0, col] = matrix[1, col];
            matrix[1, col] = tmp;
            --swapsLeft;
        }
        levelText.text = (currentLevel + 1).ToString () + "/" + GameState.bonusPack.levels.Count.ToString ();
        progressEnd.gameObject.SetActive (false);
        // The progress bar starts empty and the end marker hidden.
        progressValue.localScale = new Vector3 (0, 1, 1);
    }

    protected override bool CanMove(int row, int col)
    {
        // Any tile may be moved.
        return true;
    }

    protected override void InitParameters()
    {
        // InitLevel runs first so that matrix, ROWS and COLS are set before the base setup.
        InitLevel();
        base.InitParameters();
    }

    /// <summary>
    /// Counts each row once when it matches any of the words, so duplicate words in a level don't
    /// make a row count more than once.
    /// </summary>
    protected override bool CheckFinishedGame(System.Collections.Generic.List<GridCell> lsFinishedCells)
    {
        int count = 0;
        for (int i = 0; i < ROWS; ++i)
        {
            // Rows may match the words in any order; a row passes when all COLS of its letters
            // equal the first COLS letters of some word.
            for (int j= 0; j< words.Length; ++j)
            {
                string s = words[j];
                bool pass = true;

                for (int k=0; k<COLS;++k)
                {
                    if (s[k] != matrix[i, k])
                    {
                        pass = false;
                        break;
                    }
                }
                if (pass)
                {
                    count++;
                    break;
                }
            }
        }
        // Solved only when every row has matched.
        return count == ROWS;
    }
    void NextLevel()
    {
        // While levels remain, this advances and restarts through StartGame. After the last level,
        // gameStatus goes to Init, which stops the timer in Update, and the win panel shows the
        // totals.
        if (currentLevel < GameState.bonusPack.levels.Count - 1)
        {
            ++currentLevel;
            StartCoroutine(StartGame());
        }
        else
        {
            gameStatus = GameStatus.Init;
            Sound.instance.Play (Sound.Others.Win);
            winPanel.SetActive (true);
            totalScoreText.text = totalScore.ToString();
            totalRubyText.text = totalRuby.ToString();
        }
    }
    protected override void Update()
    {
        if (gameStatus == GameStatus.Playing)
        {
            if (time < totalTime)
            {
                time += Time.deltaTime;
                progressValue.localScale = new Vector3 (time / totalTime, 1, 1);
            }
            // Once time reaches totalTime, the end marker shows and the level moves on without any
            // reward.
            if (time >= totalTime)
            {
                progressEnd.gameObject.SetActive(true);
                NextLevel();
            }
        }
        base.Update();
    }
    protected override GridCell FindNearestCell(GridCell currentCell, Vector2 pos, Vector2 mouseDownPos)
    {
        // The drag direction is ignored: a tile pairs with the one below it, or with the one above
        // on the last row, so with two rows row 0 pairs with 1 and row 1 with 0.
        if (currentCell.row < ROWS-1)
            return new GridCell(currentCell.row+1, currentCell.col);
        if (currentCell.row > 0)
            return new GridCell (currentCell.row - 1, currentCell.col);
        return null;
    }

    protected override void FinishGame(System.Collections.Generic.List<GridCell> lsFinishedCells)
    {
        Sound.instance.Play (Sound.Others.NewWord);
        // totalScore counts solved levels and totalRuby sums their rewards for the win panel.
        totalScore++;
        totalRuby += ruby;
        StartCoroutine(FinishAnimation(lsFinishedCells));
    }
    System.Collections.IEnumerator FinishAnimation(System.Collections.Generic.List<GridCell> lsFinishedCells){
        // Each row in turn flashes through seven frames 0.1 s apart, switching between dark red
        // and yellow while its letters grow to 1.1 times their size.
        Color colorFinish = Color.Lerp (Color.red, Color.black, 0.5f);
        for (int j = 0; j < ROWS; ++j)
        {
            for (int k = 0; k <= 6; ++k)
            {
                for (int i = 0; i < COLS; ++i)
                {
                    if (items[j, i] != null)
                    {
                        TextMeshProUGUI text = items [j, i].GetComponentInChildren<TextMeshProUGUI>();
                        text.color = k % 2 == 0 ? colorFinish : Color.yellow;
                        text.gameObject.transform.localScale = Vector3.Lerp (Vector3.one, 1.1f * Vector3.one, k / 6f);
                    }
                }
                yield return new WaitForSeconds (0.1f);
            }
        }
        // The shown balance counts up one ruby per 0.1 s from the stored balance, so 20 with a
        // ruby of 3 shows 21, 22, 23; the reward is credited only then, so display and balance
        // agree at the end.
        int currentRuby = CurrencyController.GetBalance();
        for (int i = 1; i <= ruby; i++)
        {
            rubyText.text = (currentRuby + i).ToString ();
            yield return new WaitForSeconds (0.1f);
        }
        CurrencyController.CreditBalance (ruby);
        yield return new WaitForSeconds (0.5f);
        NextLevel();
    }
    public void NextGame(){
        // Both buttons play the click sound before loading their scene.
        Sound.instance.PlayButton ();
        CUtils.LoadScene(GameState.nextScene, true);
    }
    public void GoHome(){
        Sound.instance.PlayButton ();
        CUtils.LoadScene("Home", true);
    }
}
