/*
 * Shows one side of an online match: name, avatar, score and a scrolling list of found words.
 * AddAnswer places a LineWord row below the last one, grows the content height, adds points and
 * scrolls to the bottom. Clear removes the rows and resets. ShowExistsWord flashes a notice for a
 * word already in the list, and Update fades it out. DisplayPlayer fills the name, id and avatar
 * either from a server User or from a Photon player's custom properties.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Facebook.Unity;
using UnityEngine.UI;


public class Player : MonoBehaviour
{
    public Text playerName;
    public Image playerAvatar;

    public GameObject wordRegion;
    public ScrollRect scrollBar;
    public Text scoreText;
    public Image existWord;
    public string fbId = string.Empty;

    public string Id = string.Empty;
    
    /// <summary>
    /// Y of the next row's centre. It starts at -cellSize / 2, which is -25 by integer division for
    /// a cellSize of 50.
    /// </summary>
    private float lastLineY;
    public int score;

    private List<LineWord> lines = new List<LineWord>();
    
    private int cellSize = 50;

    private List<string> answers = new List<string>();

    private float timeShowExistWord = 0;
    
    void Start ()
    {
        lastLineY = -cellSize / 2;
        existWord.gameObject.SetActive(false);
    }

    public void AddAnswer(string answer)
    {
        var line = Instantiate(MonoUtils.instance.lineWord);
        line.answer = answer.ToUpper();
        line.cellSize = cellSize;
        line.SetLineWidth();
        line.Build();
        line.transform.SetParent(wordRegion.transform);
        line.ShowAnswer(false);
        line.transform.localScale = Vector3.one;
        line.transform.localPosition = new Vector3(0f, lastLineY, 0f);
        // Rows are 1.05 × cellSize apart, 52.5 for a cellSize of 50, so the second row sits at
        // -77.5.
        lastLineY -= cellSize * 1.05f;
        var holder = wordRegion.transform as RectTransform;
		// Content height is -lastLineY + 25. After one row that gives 77.5 + 25 = 102.5.
		holder.sizeDelta = new Vector2 (holder.sizeDelta.x, - lastLineY + cellSize / 2);
		holder.anchoredPosition = new Vector2 (0f, 0f);
        // Ten points per letter, so "cat" adds 30.
        score += answer.Length * 10;
        scoreText.text = score.ToString();
        lines.Add(line);
        // Stores the original casing. ShowExistsWord compares with Contains, which is
        // case-sensitive.
        answers.Add(answer);
        StartCoroutine(ForceScrollDown());
    }

    /// <summary>
    /// Waits for the end of the frame so the layout includes the new row, then scrolls to the
    /// bottom at position 0.
    /// </summary>
    private IEnumerator ForceScrollDown()
    {
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();
        scrollBar.verticalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();
    }

    public void ShowExistsWord(string word)
    {
        if (answers.Contains(word))
        {
            // Shows the notice for 2 seconds; Update fades it over the last 0.6 seconds.
            timeShowExistWord = 2;
            existWord.gameObject.SetActive(true);
            existWord.SetColorAlpha(1);
        }
    }

    public void Clear()
    {
        score = 0;
        scoreText.text = score.ToString();
        foreach (var line in lines)
        {
            // Rows are detached first because Destroy only takes effect at the end of the frame.
            line.transform.parent = null;
            Destroy(line.gameObject);
        }
        
        lastLineY = -cellSize / 2;
        lines.Clear();
        answers.Clear();
    }

    public void DisplayPlayer(User player)
    {
        playerName.text = player.NickName;
        Id = player.Id;
        // Only ids that start with "fk_" load an avatar, using the User's UserId.
        if (player.Id.IndexOf("fk_") == 0)
        {
            OnlineMessageController.Instance.GetImage(this, playerAvatar, player.UserId, true);
        }
    }
    
    public void DisplayPlayer(PhotonPlayer player)
    {
        playerName.text = player.NickName;
        // An "fbid" property takes priority over "avt". The "avt" value is an index into the
        // controller's avatars list.
        if (player.CustomProperties.ContainsKey("fbid"))
        {
            fbId = player.CustomProperties["fbid"].ToString();
            FacebookController.instance.GetImage(this, playerAvatar, fbId, true);
        }else if (player.CustomProperties.ContainsKey("avt"))
        {
            var av = player.CustomProperties["avt"];
            if (av != null && av.ToString().Length > 0)
            {
                playerAvatar.sprite = OnlineMessageController.Instance.avatars[int.Parse(av.ToString())];
            }
        }
        // A "name" property replaces the NickName set above.
        if (player.CustomProperties.ContainsKey("name"))
        {
            playerName.text = player.CustomProperties["name"].ToString();
        }

        if (player.CustomProperties.ContainsKey("dvid"))
        {
            Id = player.CustomProperties["dvid"].ToString();
        }
    }

    void Update ()
    {
	    // Fades out over the last 0.6 seconds; at 0.3 seconds left, alpha is 0.5.
	    if (timeShowExistWord > 0)
	    {
	        timeShowExistWord -= Time.deltaTime;
	        if (timeShowExistWord < 0.6f)
	        {
	            existWord.SetColorAlpha(timeShowExistWord / 0.6f);
	        }
	        if (timeShowExistWord <= 0)
	        {
	            existWord.gameObject.SetActive(false);
	        }
	    }
	}

}
