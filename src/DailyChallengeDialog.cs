/*
 * Shows a month calendar of daily challenges, lets the player pick a day, and starts the challenge
 * scene only for the current day. Show and the month arrows set the date and call DisplayCal.
 * DisplayCal rebuilds one cloned cell per day, keyed by "yyyy-MM-dd", then starts GetChallenge to
 * add stars from the server's monthly results. The isLoading flag is raised in DisplayCal and
 * cleared at the end of GetChallenge, so the arrows ignore clicks while a month loads. OnPlayClick
 * checks the selected key and the isAllowPlay result against ClientUser.date.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DailyChallengeDialog : Dialog {
    public GameObject item;
    /// <summary>
    /// Key of the selected cell; empty when nothing in the shown month is selected.
    /// </summary>
    private string currentKey;
    private GameObject currentItem;
    private System.DateTime date;
    public Text labelMonth;
    public Text labelYear;
    /// <summary>
    /// True from DisplayCal until GetChallenge finishes, so a month change cannot start while cells
    /// are being rebuilt and starred.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Set by GetChallenge: true unless the server reports a count of 5 for today's date; stays
    /// true if the request fails.
    /// </summary>
    private bool isAllowPlay;

    private string[] names = new string[] { "January", "February", "March","April", "May", "June","July",
        "August", "September", "October", "November","December"};

    /// <summary>
    /// Day cells of the shown month keyed by date string; DisplayCal destroys and refills it on
    /// every month change.
    /// </summary>
    Dictionary<string, GameObject> lsItems = new Dictionary<string, GameObject>();

    public override void Show() {
        if (item != null) {
            // The template stays hidden; only its clones are shown as day cells.
            item.SetActive(false);
        }
        date = System.DateTime.Now;
        DisplayCal();
        base.Show();
    }

    public void MoveLeft() {
        Sound.instance.PlayButton(Sound.Button.Default);
        if (isLoading) {
            return;
        }
        date = date.AddMonths(-1);
        DisplayCal();
    }

    public void MoveRight() {
        Sound.instance.PlayButton(Sound.Button.Default);
        if (isLoading) {
            return;
        }
        date = date.AddMonths(1);
        DisplayCal();
    }

    void DisplayCal() {
        isLoading = true;
        int year = date.Year;
        int month = date.Month;
        System.DateTime firstDay = new System.DateTime(year, month, 1);
        System.DateTime lastDay = new System.DateTime(year, month, System.DateTime.DaysInMonth(year, month));

        RectTransform parent = item.transform.parent as RectTransform;
        // Cell pitch is the template size plus a 2 unit gap, used both for column spacing and for
        // the step between rows.
        float w = (item.transform as RectTransform).sizeDelta.x + 2;
        float h = (item.transform as RectTransform).sizeDelta.y + 2;
        float startY = parent.sizeDelta.y / 2;
        labelMonth.text = names[firstDay.Month - 1];
        labelYear.text = firstDay.Year.ToString();
        foreach (var i in lsItems.Values) {
            Destroy(i);
        }
        lsItems.Clear();
        currentKey = string.Empty;
        currentItem = null;
        do {
            GameObject go = Instantiate(item, parent);
            go.SetActive(true);
            var rect = go.transform as RectTransform;
            go.GetComponentInChildren<Text>().text = firstDay.Day.ToString();
            // Columns are centred on Wednesday: DayOfWeek is 0 for Sunday, so Sunday lands at -3w
            // and Saturday at +3w.
            rect.anchoredPosition = new Vector2((((int)firstDay.DayOfWeek - 3)) * w, startY);
            string key = firstDay.ToString("yyyy-MM-dd");
            // key is declared inside the loop, so each lambda captures its own date rather than
            // the last one.
            go.AddComponent<Button>().onClick.AddListener(() => {
                OnItemClick(key);
            });
            lsItems.Add(key, go);
            // This is plain string equality with ClientUser.date, so that value must use the same
            // yyyy-MM-dd format for today to be preselected.
            if (key == ClientUser.date) {
                currentKey = key;
                currentItem = go;
                go.GetComponent<Image>().SetColorAlpha( 0.8f);
            }
            firstDay = firstDay.AddDays(1);
            // A new row starts when the next day is a Sunday. For example, a month starting on a
            // Saturday puts day 1 alone in the first row and day 2 at the left of the second row.
            if (firstDay.DayOfWeek == System.DayOfWeek.Sunday) {
                startY-=h;
            }
        } while (firstDay <= lastDay);
        StartCoroutine(GetChallenge());
    }

    public void OnItemClick(string date) {
        Sound.instance.PlayButton(Sound.Button.Default);
        if (lsItems.ContainsKey(date)) {
            if (currentItem != null) {
                // The previous cell goes back to 0.2 alpha while the chosen one shows at 0.8;
                // dates outside the shown month are ignored.
                currentItem.GetComponent<Image>().SetColorAlpha(0.2f);
            }
            lsItems[date].GetComponent<Image>().SetColorAlpha(0.8f);
            currentItem = lsItems[date];
            currentKey = date;
        }
    }

    System.Collections.IEnumerator GetChallenge() {
        isLoading = true;
        var dic = new Dictionary<string, string>();
        dic.Add("Month", date.Month.ToString());
        dic.Add("Year", date.Year.ToString());
        var www = ClientUser.PostService("MonthChallenge", dic);
        yield return www;
        // Playing is allowed by default, including when the request fails.
        isAllowPlay = true;
        if (www.error == null || www.error.Length == 0) {
            ChallengeStatistic s = JsonUtility.FromJson<ChallengeStatistic>(www.text);
            foreach (ChallengeStatisticItem i in s.items) {
                if (lsItems.ContainsKey(i.date)) {
                    lsItems[i.date].transform.Find("Star1").gameObject.SetActive(true);
                    // Star count follows the stored count: any entry shows one star, a count of 3
                    // or 4 adds a second, and exactly 5 adds a third.
                    if (i.count > 2) {
                        lsItems[i.date].transform.Find("Star2").gameObject.SetActive(true);
                    }
                    if (i.count == 5) {
                        lsItems[i.date].transform.Find("Star3").gameObject.SetActive(true);
                    }
                }
                if (i.date == ClientUser.date) {
                    // Today's challenge stays playable until its count reaches 5.
                    isAllowPlay = i.count < 5;
                }
            }
        }
        isLoading = false;
    }

    public void OnPlayClick() {
        Sound.instance.PlayButton(Sound.Button.Default);
        // Only today's cell can start the scene. Other days show the out-of-date message, and a
        // finished today shows the completed message.
        if (currentKey == ClientUser.date && isAllowPlay) {
            SceneManager.LoadScene("DailyChallenge");
        } else {
            if (currentKey != ClientUser.date) {
                Toast.instance.ShowMessage("The challenge is out of date.", 1.5f);
            } else {
                Toast.instance.ShowMessage("You had finished the challenge!", 1.5f);
            }
          
        }
    }
}

[System.Serializable]
public class ChallengeStatistic {
    public ChallengeStatisticItem[] items;
}

[System.Serializable]
public class ChallengeStatisticItem {
    public string date;
    public int count;
}
