/*
 * Runs a sliding-tile word puzzle: a word from the current pack is split into letters and mixed
 * with filler letters and blanks in a grid around fixed rocks. The player slides letters into
 * blanks until every part of the answer reads in a straight line. InitLevel picks the word and
 * sizes the grid, and CreateGame fills matrix and builds the answer slots. CanMove and
 * FindNearestCell allow moves only into blank neighbours, and CheckFinishedGame collects the
 * solved cells. FinishGame saves the win under the pack's key, which InitLevel reads back to skip
 * won words, and FinishAnimation flies the tiles into the answer slots.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

public class PuzzleController : GridController
{
    /// <summary>
    /// Template for one letter slot of the answer row; clones go under its parent while the
    /// template itself stays hidden.
    /// </summary>
    public GameObject answerItem;
    /// <summary>
    /// Template for the gap marker placed where the answer has a hyphen; FinishAnimation treats a
    /// slot with no children as a gap, so letter slots keep their text in a child.
    /// </summary>
    public GameObject spaceChar;
    /// <summary>
    /// Receives the level image that ShowPicture loads from disk.
    /// </summary>
    public Image picture;
    /// <summary>
    /// Parts of the answer split on hyphens; CheckFinishedGame must find each of them in the grid.
    /// </summary>
    private string[] words;
    /// <summary>
    /// PuzzleMenu assigns this before loading its game scene; InitLevel reads its id and removes
    /// won words from its words list in place.
    /// </summary>
    public static PuzzlePack currentPack;
    /// <summary>
    /// The level being played; InitLevel rewrites its word in upper case with hyphens, and
    /// FinishGame saves that form as the win.
    /// </summary>
    public static PuzzleLevel currentLevel;
    /// <summary>
    /// Answer-row slot objects in answer order, letters and gaps alike; CreateGame destroys the
    /// previous ones before making new ones.
    /// </summary>
    System.Collections.Generic.List<GameObject> lsTextWord = new System.Collections.Generic.List<GameObject> ();

    protected override void Start()
    {
        // InitLevel comes before base.Start so that ROWS, COLS, words and currentLevel are already
        // set when the base class starts.
        InitLevel ();
        base.Start();
    }

    protected override void InitParameters()
    {
        base.InitParameters();
        // The templates are hidden after the base setup; only their clones are shown.
        answerItem.SetActive(false);
        spaceChar.SetActive (false);
    }

    void InitLevel(){
        PuzzleUser user = new PuzzleUser ();
        // Progress is PuzzleUser JSON stored under "PUZZLE_LEVEL" plus the pack id; on a first
        // visit an empty PuzzleUser is used.
        if (CPlayerPrefs.HasKey ("PUZZLE_LEVEL" + currentPack.id.ToString ()))
            user = JsonUtility.FromJson<PuzzleUser> (CPlayerPrefs.GetString ("PUZZLE_LEVEL" + currentPack.id.ToString ()));
        // Drops already-won words from the shared pack list; the index steps back after each
        // removal so the next entry is not skipped. With every word won, the whole pack plays again.
        System.Collections.Generic.List<PuzzleLevel> all = new System.Collections.Generic.List<PuzzleLevel> (currentPack.words);
        for (int i=0; i<currentPack.words.Count; i++){
            if (user.wins.Contains (currentPack.words [i].word)) {
                currentPack.words.RemoveAt (i);
                i--;
            }
        }
        if (currentPack.words.Count == 0)
            currentPack.words.AddRange (all);
        // Random.Range with int bounds excludes the upper bound, so rd is always a valid index
        // into the remaining words.
        int rd = UnityEngine.Random.Range (0, currentPack.words.Count);
        currentLevel = currentPack.words [rd];
        // Spaces become hyphens and letters become upper case, so "ice cream" becomes "ICE-CREAM"
        // and words becomes ICE and CREAM.
        currentLevel.word = currentLevel.word.Trim ().Replace (" ", "-").ToUpper ();
        words = currentLevel.word.Split ('-');
        // Width is one more than the answer length, capped at 6, and there are two more rows, or
        // as many as the longest word has letters: "CAT" gives 4 columns and 6 rows, any long
        // answer 6 by 8, and a nine-letter word 6 by 9, so each word fits down a column.
        COLS = Mathf.Min (6, currentLevel.word.Length + 1);
        ROWS = Mathf.Max (COLS + 2, System.Linq.Enumerable.Max (words, w => w.Length));
        // The picture loads in a coroutine, so the level setup carries on without waiting for it.
        StartCoroutine (ShowPicture ());
    }

    /// <summary>
    /// Loads &lt;persistentDataPath&gt;/puzzles/pack&lt;id&gt;/&lt;WORD&gt;.png into picture: the
    /// bytes are read first, then after a 0.1 s wait they are decoded into a sprite.
    /// </summary>
    System.Collections.IEnumerator ShowPicture(){
        string packDir = Application.persistentDataPath +"/puzzles/pack"+currentPack.id.ToString();
        string filePath = packDir+"/"+currentLevel.word.ToUpper()+".png";
        // A word holding path parts such as "../" could point elsewhere, so the path is checked
        // before any read, and the coroutine ends with the picture unchanged.
        if (!IsInsideFolder(filePath, packDir))
            yield break;
        byte[] bytes = File.ReadAllBytes(filePath);
        yield return new WaitForSeconds (0.1f);
        // LoadImage replaces the 2x2 size with the size of the decoded image.
        Texture2D texture = new Texture2D(2, 2); 
        texture.LoadImage (bytes);  
        // The sprite covers the whole texture, with its pivot at the centre.
        picture.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width,  texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// True only when the resolved path starts with the resolved folder plus one separator: the
    /// added separator keeps puzzles/pack1 from matching puzzles/pack10/CAT.png, and GetFullPath
    /// folds away ".." parts before the compare. The compare is ordinal, so letter case must match
    /// exactly.
    /// </summary>
    static bool IsInsideFolder(string path, string folder){
        string fullPath = Path.GetFullPath (path);
        string baseDir = Path.GetFullPath (folder).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return fullPath.StartsWith (baseDir, StringComparison.Ordinal);
    }

    /// <summary>
    /// Builds the level in order: clears the old answer slots, fills matrix with rocks, letters,
    /// filler and blanks, shuffles the movable cells, and builds the answer row before handing over
    /// to base.CreateGame.
    /// </summary>
    protected override System.Collections.IEnumerator CreateGame()
    {
        Sound.instance.Play (Sound.Others.NewWord);
        for (int i=0; i<lsTextWord.Count; i++) {
            Destroy (lsTextWord [i]);
        }
        System.Collections.Generic.List<char> lsChars = new System.Collections.Generic.List<char> ();
        // others supplies filler letters; each one is used at most once, because a picked letter
        // is removed from lsChars.
        if (currentLevel.others != null && currentLevel.others.Length > 0) {
            lsChars.AddRange (currentLevel.others.ToCharArray ());
        }

        // '\0' marks a cell not yet filled; every cell left in cells is overwritten below and
        // rocks get 'x', so after filling no cell keeps '\0'.
        matrix = new char[ROWS, COLS];

        System.Collections.Generic.List<GridCell> cells = new System.Collections.Generic.List<GridCell> ();
        System.Collections.Generic.List<int> rockCandidates = new System.Collections.Generic.List<int> ();
        for (int row = 0; row < ROWS; ++row) {
            for (int col = 0; col < COLS; col++) {
                matrix [row, col] = '\0';
                cells.Add (new GridCell (row, col));
                // Rocks may only go in rows 2 to ROWS-3 and columns 2 to COLS-2. For "CAT" (4
                // columns by 6 rows) that leaves just (2,2) and (3,2), so any rock count above 2
                // is cut to 2.
                if (row>1 && row<ROWS-2 && col>1 && col<COLS-1)
                    rockCandidates.Add (cells.Count - 1);
            }
        }
        if (currentLevel.rock > 0 && rockCandidates.Count > 0) {
            System.Collections.Generic.List<int> lstRemovingCells = new System.Collections.Generic.List<int> ();
            for (int i = 0; i < currentLevel.rock; i++) {
                if (rockCandidates.Count > 0) {
                    int index = UnityEngine.Random.Range (0, rockCandidates.Count);
                    int cellIndex = rockCandidates [index];
                    GridCell gridCell = cells [cellIndex];
                    matrix [gridCell.row, gridCell.col] = 'x';
                    // The chosen candidate is removed, so no cell gets two rocks.
                    rockCandidates.RemoveAt (index);
                    lstRemovingCells.Add (cellIndex);
                } else
                    break;
            }
            // Removing from the highest index down keeps the lower indices still pointing at the
            // right cells.
            lstRemovingCells.Sort ();
            lstRemovingCells.Reverse ();
            foreach (int i in lstRemovingCells) {
                cells.RemoveAt (i);
            }
        }
        // The first word.Length cells in row-major order take the answer: letters go in as they
        // are, while a hyphen's cell takes a random filler or a blank. Later cells take filler
        // while it lasts and then ' ', the empty cell a tile can slide into. For "CAT" on a 4 by 6
        // grid with no rocks or filler, that gives 3 letters and 21 blanks.
        int pickedCharIndex = 0;
        foreach (GridCell cell in cells) {
            if (pickedCharIndex < currentLevel.word.Length && currentLevel.word [pickedCharIndex] >= 'A' && currentLevel.word [pickedCharIndex] <= 'Z') {
                matrix [cell.row, cell.col] = currentLevel.word [pickedCharIndex];
            } else if (lsChars.Count > 0) {
                int index = UnityEngine.Random.Range (0, lsChars.Count);
                matrix [cell.row, cell.col] = lsChars [index];
                lsChars.RemoveAt (index);
            } else
                matrix [cell.row, cell.col] = ' ';
            if (pickedCharIndex < currentLevel.word.Length)
                pickedCharIndex++;
        }

        // Each movable cell swaps with a random cell from cells; rocks are not in cells, so they
        // keep their place.
        foreach (GridCell cell in cells)
        {
            int rd = UnityEngine.Random.Range(0, cells.Count);
            GridCell randomCell = cells[rd];
            char tmp = matrix[cell.row, cell.col];
            matrix[cell.row, cell.col] = matrix[randomCell.row, randomCell.col];
            matrix[randomCell.row, randomCell.col] = tmp;
        }

        // Makes one slot per answer character, in order: a letter slot holds its letter in a
        // hidden child text, which the end of FinishAnimation reveals, and a hyphen gets a gap
        // marker.
        for (int i = 0; i < currentLevel.word.Length; i++) {
            if (currentLevel.word [i] >= 'A' && currentLevel.word [i] <= 'Z') {
                GameObject textWord = Instantiate (answerItem, answerItem.transform.parent);
                textWord.gameObject.SetActive (true);
                TextMeshProUGUI textMesh = textWord.GetComponentInChildren<TextMeshProUGUI> ();
                textMesh.text = currentLevel.word [i].ToString ();
                lsTextWord.Add (textWord);
                textMesh.gameObject.SetActive (false);
            } else {
                GameObject textWord = Instantiate (spaceChar, answerItem.transform.parent);
                textWord.gameObject.SetActive (true);
                lsTextWord.Add (textWord);
            }
        }
        yield return base.CreateGame();
    }

    protected override bool CanMove(int row, int col)
    {
        // A tile can move only when it holds a real character and has a blank directly above,
        // below, left or right; diagonal blanks don't count.
        if (matrix[row, col] == ' ' || matrix[row, col] == 'x' || matrix[row, col] == '\0')
            return false;
        if (row > 0 && matrix[row - 1, col] == ' ') return true;
        if (row < ROWS - 1 && matrix[row + 1, col] == ' ') return true;
        if (col > 0 && matrix[row, col - 1] == ' ') return true;
        if (col < COLS - 1 && matrix[row, col + 1] == ' ') return true;
        return false;
    }
    public void PointerExit(){
    }
    protected override GridCell FindNearestCell(GridCell currentCell, Vector2 pos, Vector2 mouseDownPos)
    {
        // The move follows the larger drag axis: negative x goes left and positive x goes right,
        // while positive y goes to the row above (row-1). The result is null when the target is
        // off the grid or not blank, or when the drag is zero on both axes.
        Vector2 direction = pos - mouseDownPos;
        if (Mathf.Abs (direction.x) > Mathf.Abs (direction.y)) {
            if (direction.x < 0) {
                if (currentCell.col > 0 && matrix [currentCell.row, currentCell.col - 1] == ' ') {
                    return new GridCell (currentCell.row, currentCell.col - 1);
                }
            } else {
                if (currentCell.col < COLS - 1 && matrix [currentCell.row, currentCell.col + 1] == ' ') {
                    return new GridCell (currentCell.row, currentCell.col + 1);
                }
            }
        } else {
            if (direction.y > 0) {
                if (currentCell.row > 0 && matrix [currentCell.row - 1, currentCell.col] == ' ') {
                    return new GridCell (currentCell.row - 1, currentCell.col);
                }
            } else if (direction.y < 0) {
                if (currentCell.row < ROWS - 1 && matrix [currentCell.row + 1, currentCell.col] == ' ') {
                    return new GridCell (currentCell.row + 1, currentCell.col);
                }
            }
        }
        return null;
    }

    protected override bool CheckFinishedGame(System.Collections.Generic.List<GridCell> destCells)
    {
        // Every hyphen-separated word must be found. For each cell matching a word's first letter,
        // the word is tried reading left, right, up and down, so a word laid out backwards or
        // bottom-to-top also counts. The first full match adds its cells to destCells in reading
        // order and ends the search for that word.
        destCells.Clear();
        bool pass = true;
        foreach (string s in words)
        {
            bool wordFound = false;
            for (int i = 0; i < ROWS; ++i)
            {
                for (int j = 0; j < COLS; ++j)
                {
                    if (matrix[i, j] == s[0])
                    {
                        int k = 0;
                        int l = 0;
                        // Reading left means s[k] must sit k columns to the left of j: "CAT"
                        // matches with C at (r,5), A at (r,4) and T at (r,3).
                        while (k < s.Length && j-k>= 0 && matrix[i, j-k] == s[k])
                        {
                            
                            ++k;
                        }
                        if (k == s.Length)
                        {
                            for (l = 0; l < k; ++l)
                                destCells.Add(new GridCell(i, j - l));
                            wordFound = true;
                            // This break only leaves the column loop; the wordFound check after it
                            // then leaves the row loop.
                            break;
                        }
                        k = 0;
                        l = 0;
                        while (k < s.Length && j +k< COLS && matrix[i, j+k] == s[k])
                        {

                            ++k;
                        }
                        if (k == s.Length)
                        {
                            for (l = 0; l < k; ++l)
                                destCells.Add(new GridCell(i, j + l));
                            wordFound = true;
                            break;
                        }
                        k = 0;
                        l = 0;
                        while (k < s.Length && i - k >= 0 && matrix[i-k, j ] == s[k])
                        {

                            ++k;
                        }
                        if (k == s.Length)
                        {
                            for (l = 0; l < k; ++l)
                                destCells.Add(new GridCell(i - l, j));
                            wordFound = true;
                            break;
                        }
                        k = 0;
                        l = 0;
                        while (k < s.Length && i + k < ROWS && matrix[i + k, j] == s[k])
                        {

                            ++k;
                        }
                        if (k == s.Length)
                        {
                            for (l = 0; l < k; ++l)
                                destCells.Add(new GridCell(i + l, j));
                            wordFound = true;
                            break;
                        }
                    }
                }
                if (wordFound) break;
            }
            // Using &= keeps pass false once any word is missing, while the remaining words are
            // still searched.
            pass &= wordFound;
        }
        return pass;
    }

    protected override void FinishGame(System.Collections.Generic.List<GridCell> lsFinishedCells)
    {
        Music.instance.Stop ();
        Sound.instance.Play (Sound.Others.Match);
        // Reads and writes the same key that InitLevel reads, since an int joined to the string
        // gives the same text as id.ToString().
        PuzzleUser user = CPlayerPrefs.HasKey ("PUZZLE_LEVEL" + currentPack.id) ? JsonUtility.FromJson<PuzzleUser> (CPlayerPrefs.GetString ("PUZZLE_LEVEL" + currentPack.id)) : new PuzzleUser ();
        // The Contains check stores each word only once, even when a pack is replayed after every
        // word was won.
        if (!user.wins.Contains (currentLevel.word))
            user.wins.Add (currentLevel.word);
        CPlayerPrefs.SetString ("PUZZLE_LEVEL" + currentPack.id, JsonUtility.ToJson (user));
        StartCoroutine(FinishAnimation(lsFinishedCells));
    }
    System.Collections.IEnumerator FinishAnimation(System.Collections.Generic.List<GridCell> lsFinishedCells) {
        // Greys every tile before the solved ones are marked white and grown slightly over 0.5 s.
        for (int i = 0; i < ROWS; ++i)
        {
            for (int j = 0; j < COLS; ++j)
            {
                if (items[i, j] != null)
                {
                    TextMeshProUGUI textMesh = items[i, j].GetComponentInChildren<TextMeshProUGUI>();
                    if (textMesh != null)
                        textMesh.color = Color.gray;
                }
            }
        }
        foreach (GridCell cell in lsFinishedCells)
        {
            items[cell.row, cell.col].GetComponent<Text>().color = Color.white;
            iTween.ScaleTo (items[cell.row, cell.col].gameObject, 1.01f*Vector3.one, 0.5f);
        }
        yield return new WaitForSeconds (1f);
        // Start positions are stored so that each step interpolates from a fixed point rather than
        // from the tile's already moved position.
        Vector3[] startPositions = new Vector3[lsFinishedCells.Count];
        for (int i=0; i<lsFinishedCells.Count; i++) {
            RectTransform rect = items [lsFinishedCells [i].row, lsFinishedCells [i].col];
            startPositions [i] = rect.position;
        }
        int animIndex = 0;
        for (int step = 0; step < 10; step++) {
            // animIndex walks lsTextWord alongside the solved cells and skips a childless gap
            // slot, so the i-th solved cell moves to the i-th letter slot; the reading order of
            // destCells matches the answer order for this to line up.
            animIndex = 0;
            for (int i = 0; i < lsFinishedCells.Count; i++) {
                if (lsTextWord [animIndex].transform.childCount == 0)
                    animIndex++;
                RectTransform rect = items [lsFinishedCells [i].row, lsFinishedCells [i].col];
                RectTransform tr = (RectTransform)lsTextWord [animIndex].transform;
                // step/10 runs from 0 to 0.9 and one frame passes after each tile, so each step
                // takes as many frames as there are tiles; the tiles are hidden right after the
                // last step.
                rect.position = Vector3.Lerp (startPositions [i], tr.position, step / 10f);
                animIndex++;
                yield return new WaitForEndOfFrame ();
            }
        }
        for (int i = 0; i < lsFinishedCells.Count; i++) {
            RectTransform rect = items[lsFinishedCells[i].row, lsFinishedCells[i].col];
            rect.gameObject.SetActive(false);
        }
        Sound.instance.Play (Sound.Others.Win);
        // Reveals the answer letters one per frame, skipping gap markers, which have no child.
        for (int i = 0; i < lsTextWord.Count; i++) {
            if (lsTextWord [i].transform.childCount > 0) {
                lsTextWord [i].transform.GetChild (0).gameObject.SetActive (true);
                yield return new WaitForEndOfFrame ();
            }
        }
    }
}
[Serializable]
class PuzzleUser{
    public System.Collections.Generic.List<string> wins = new System.Collections.Generic.List<string> ();
    public System.Collections.Generic.List<string> loses = new System.Collections.Generic.List<string> ();
}
[Serializable]
class PuzzlePacks{
    /// <summary>
    /// Root object of packs.json as parsed by JsonUtility; field names must match the JSON keys.
    /// </summary>
    public System.Collections.Generic.List<PuzzlePack> packs;
}
[Serializable]
public class PuzzlePack{
    public int id;
    public string name;
    /// <summary>
    /// PuzzleController shares this list: InitLevel removes won words from it in place and refills
    /// it once all are won.
    /// </summary>
    public System.Collections.Generic.List<PuzzleLevel> words = new System.Collections.Generic.List<PuzzleLevel> ();
}
[Serializable]
public class PuzzleLevel{
    public string word;
    public int time;
    /// <summary>
    /// rock is how many rock cells CreateGame tries to place, and others holds its filler letters.
    /// </summary>
    public int rock;
    public string others;
}
