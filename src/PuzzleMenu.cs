/*
 * Lists puzzle packs and gets them ready to play. On start it asks the server for the pack list,
 * caches the reply in puzzles/packs.json and falls back to that file when the request fails, then
 * builds one row per pack from the hidden levelItem template. Packs whose id is in the
 * comma-separated pack_downloads.txt show progress and a PLAY button that hands the pack to
 * PuzzleController. The rest offer Download, which saves one image per word in puzzles/pack<id>
 * and then adds the id to that file.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class PuzzleMenu : BaseController
{
    public GameObject levelItem;
    /// <summary>
    /// Pack ids as strings, read from pack_downloads.txt; a pack counts as downloaded when its id
    /// is in this list.
    /// </summary>
    System.Collections.Generic.List<string> downloadedPackIds = new System.Collections.Generic.List<string>();
    PuzzlePacks packs;
    /// <summary>
    /// Row objects in pack order, so the index a button passes to OnButtonClick points at the
    /// matching row.
    /// </summary>
    System.Collections.Generic.List<GameObject> items = new System.Collections.Generic.List<GameObject> ();
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start ();
        levelItem.gameObject.SetActive (false);
        StartCoroutine (ReadPackOnline ());
    }
    /// <summary>
    /// Returns a path under persistentDataPath/puzzles and creates the folder, including subdir,
    /// first. GetDataFile("CAT.png", "pack3") gives .../puzzles/pack3/CAT.png, and an empty file
    /// returns the folder itself.
    /// </summary>
    string GetDataFile(string file = "", string subdir = "")
    {
        string path = Path.Combine(Application.persistentDataPath, "puzzles");
        if (subdir != null && subdir.Length > 0)
        {
            path = Path.Combine(path, subdir);
        }
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        if (file != null && file.Length > 0)
        {
            path = Path.Combine(path, file);
        }
        return path;
    }
    System.Collections.IEnumerator ReadPackOnline(){
        WWW www = ClientUser.PostService ("PuzzlePacks");
        yield return www;

        // A null or empty error counts as success; the reply is cached before parsing, so
        // ReadPuzzle can use it when a later request fails.
        if (www.error == null || www.error.Length==0) {
            string filename = GetDataFile("packs.json");
            string content = www.text;
            File.WriteAllText(filename, content);
            ReadPacks (content);
        } else {
            ReadPuzzle ();
        }
    }
    void ReadPuzzle (){
        string filename = GetDataFile("packs.json");
        string content = "";
        // Without a cache file, an empty string is passed on to ReadPacks.
        if (File.Exists (filename))
            content = File.ReadAllText (filename);
        ReadPacks (content);
    }
    void ReadPacks(string json){
        string filename =  GetDataFile("pack_downloads.txt");
        if (File.Exists (filename))
            downloadedPackIds.AddRange(File.ReadAllText (filename).Split (','));
        items.Clear ();
        packs = JsonUtility.FromJson<PuzzlePacks> (json);
        if (packs != null && packs.packs != null) {
            for (int i = 0; i < packs.packs.Count; i++) {
                PuzzlePack pack = packs.packs [i];
                GameObject item = Instantiate (levelItem, levelItem.transform.parent);
                item.gameObject.SetActive (true);
                item.transform.Find ("name").GetComponent<Text> ().text = pack.name;
                if (downloadedPackIds.Contains (pack.id.ToString ())) {
                    PuzzleUser user = new PuzzleUser ();
                    if (CPlayerPrefs.HasKey ("PUZZLE_LEVEL" + pack.id.ToString ()))
                        user = JsonUtility.FromJson<PuzzleUser> (CPlayerPrefs.GetString ("PUZZLE_LEVEL" + pack.id.ToString ()));
                    // Shows won words over the pack's word count, taken from the same saved
                    // progress that PuzzleController writes.
                    item.transform.Find ("level").GetComponent<Text> ().text = user.wins.Count + "/" + pack.words.Count.ToString ();
                    item.transform.Find ("win").GetComponent<Text> ().text = user.wins.Count.ToString() + "/" + user.loses.Count.ToString();
                    item.transform.Find ("action").GetComponentInChildren<Text> ().text = "PLAY";
                } else {
                    item.transform.Find ("level").gameObject.SetActive(false);
                    item.transform.Find ("win").gameObject.SetActive(false);
                    item.transform.Find ("lvtitle").gameObject.SetActive(false);
                    item.transform.Find ("wintitle").gameObject.SetActive(false);
                    item.transform.Find ("action").GetComponentInChildren<Text> ().text = "Download";
                }
                // i is copied because the lambda would otherwise capture the shared loop variable,
                // which equals packs.packs.Count by the time any button is clicked.
                int index = i;
                item.transform.Find ("action").GetComponent<Button> ().onClick.AddListener (() => {
                    OnButtonClick (index);
                });
                items.Add(item);
            }
        }
    }
    public void OnButtonClick(int index){
        if (downloadedPackIds.Contains (packs.packs [index].id.ToString ())) {
            Sound.instance.PlayButton();
            // The static must be set before the scene loads, because PuzzleController reads it on
            // start.
            PuzzleController.currentPack = packs.packs [index];
            SceneManager.LoadScene ("WordPuzzle");
        }else{
            StartCoroutine(DownloadLevel(index));
        }
    }
    /// <summary>
    /// Requests each word's image in turn by its lower-case name and saves it as &lt;word&gt;.png
    /// only when the request has no error and the path stays inside the pack folder. After the loop
    /// the id is added, the whole list is written back, and the row's button switches to PLAY.
    /// </summary>
    System.Collections.IEnumerator DownloadLevel(int index){
        string dir = "pack" + packs.packs [index].id.ToString ();
        foreach (PuzzleLevel word in packs.packs[index].words) {
            WWW www = ClientUser.GetPuzzleContent (packs.packs [index].id.ToString (), word.word.ToLower ());
            yield return www;
            string imageFile = GetDataFile (word.word + ".png", dir);
            if ((www.error == null || www.error.Length == 0) && IsInsideFolder (imageFile, GetDataFile ("", dir))) {
                File.WriteAllBytes (imageFile, www.bytes);
            }
        }
        downloadedPackIds.Add (packs.packs [index].id.ToString ());
        string packFile =  GetDataFile("pack_downloads.txt");
        File.WriteAllText (packFile, string.Join (",", downloadedPackIds.ToArray ()));
        items[index].transform.Find ("action").GetComponentInChildren<Text> ().text = "PLAY";
    }

    /// <summary>
    /// Same check as in PuzzleController: the full path must start with the full folder path plus
    /// one separator.
    /// </summary>
    static bool IsInsideFolder(string path, string folder){
        string fullPath = Path.GetFullPath (path);
        string baseDir = Path.GetFullPath (folder).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return fullPath.StartsWith (baseDir, System.StringComparison.Ordinal);
    }

    void Update(){

    }
}
