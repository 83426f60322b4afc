/*
 * Lets the player draw lines between word points and picture points for one level of the bonus
 * pack. Words are filled in at once and pictures are downloaded in order. A press on a point
 * starts a line, and Update keeps its end on the pointer or snapped to a point that CanConnect
 * accepts. On release the line is kept if it ends on a different, accepted point, and destroyed
 * otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WordMatchController : MonoBehaviour {
    public Image[] pictures;
    public Text[] wordText;
    public RectTransform[] wordPoint;
    public RectTransform[] picturePoint;
    public GameObject line;
    /// <summary>
    /// Kept lines cycle through these colours by count, so the array must not be empty.
    /// </summary>
    public Color[] colors;
    public RectTransform container;

    /// <summary>
    /// Lines already kept, and the line being drawn, if any.
    /// </summary>
    List<GameObject> lines = new List<GameObject>();
    RectTransform currentLine;
    /// <summary>
    /// Name of the point the current line started from.
    /// </summary>
    string sourceName;

    int currentLevelIndex;
    BonusLevel level;

	// Use this for initialization
	void Start () {
        line.SetActive(false);
        LoadLevel();
    }

    /// <summary>
    /// Fills one text per word and starts the picture downloads; wordText and pictures need at
    /// least as many entries as the level has words and images.
    /// </summary>
    void LoadLevel()
    {
        level = GameState.bonusPack.levels[currentLevelIndex];
        for(int i = 0; i < level.words.Length; i++)
        {
            wordText[i].text = level.words[i];
        }
        StartCoroutine(LoadImage());
    }

    IEnumerator LoadImage()
    {
        for(int i = 0; i < level.images.Length; i++)
        {
            WWW www = ClientUser.GetMatchContent(level.images[i]);
            yield return www;
            if  ((www.error == null || www.error.Length == 0))
            {
                Texture2D texture = www.texture;
                pictures[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            www.Dispose();
          
        }
    }

    /// <summary>
    /// Points the line from its own anchored start toward point2 and stretches its width to the
    /// distance. For example, a start of (0,0) and a target of (30,40) give about 53.1 degrees and
    /// length 50, with a fixed height of 10.
    /// </summary>
    void UpdateLine(RectTransform rect, Vector2 point2)
    {
        Vector2 point1 = rect.anchoredPosition;
        Vector3 p = point2 - point1;
        float angle = Mathf.Atan2(p.y, p.x) * Mathf.Rad2Deg;
        rect.rotation = Quaternion.Euler(0, 0, angle);

        currentLine.sizeDelta = new Vector2(p.magnitude, 10);
    }

    void CreateLine(RectTransform point)
    {
        if(currentLine == null)
        {
            Vector2 pos = GetPointPosition(point);
            currentLine = (RectTransform)Instantiate(line, line.transform.parent).transform;
            currentLine.gameObject.SetActive(true);
            // A pivot on the left edge keeps the start fixed while UpdateLine rotates and
            // stretches the line.
            currentLine.pivot = new Vector2(0, 0.5f);
            currentLine.anchoredPosition = pos;

            // The colour comes from the kept-line count: with 3 colours and 4 kept lines, the next
            // line takes colors[1].
            currentLine.GetComponent<Image>().color = colors[lines.Count % colors.Length];
        }
      
    }

    /// <summary>
    /// Adds the point's offset to its parent's offset, giving the spot where a line starts or ends.
    /// </summary>
    Vector2 GetPointPosition(RectTransform point)
    {
        return point.anchoredPosition + ((RectTransform)point.parent).anchoredPosition;
    }

    bool PointInObject(RectTransform rect, Vector2 point)
    {

        Vector2 pos = rect.anchoredPosition;
        Vector2 size = rect.sizeDelta;
        
        if (pos.x - size.x/2 <= point.x &&
            pos.y - size.y/2 <= point.y &&
            pos.x + size.x/2 >= point.x &&
            pos.y + size.y/2 >= point.y)
            return true;
        return false;
    }

    RectTransform GetMouseOverObject()
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, Input.mousePosition, Camera.main, out pos);
        return GetObjectAtPoint(pos);
    }

    /// <summary>
    /// Word points are searched before picture points. A point is returned when the pointer is on
    /// the point itself or on its parent box.
    /// </summary>
    RectTransform GetObjectAtPoint(Vector2 pos)
    {
      

        foreach (RectTransform rect in wordPoint)
        {
            RectTransform container = (RectTransform)rect.parent;
            if (PointInObject(rect, pos) || PointInObject(container, pos))
                return rect;
        }


        foreach (RectTransform rect in picturePoint)
        {
            RectTransform container = (RectTransform)rect.parent;
            if (PointInObject(rect, pos) || PointInObject(container, pos))
                return rect;
        }

        return null;
    }

    public void MousePointerDown()
    {

        // A new press discards any unfinished line before starting another from the point under
        // the pointer.
        if(EventSystem.current.IsPointerOverGameObject())
        {
            if (currentLine != null) { Destroy(currentLine.gameObject); currentLine = null; }
            RectTransform rect = GetMouseOverObject();
            if (rect != null)
            {
                sourceName = rect.gameObject.name;
                CreateLine(rect);
            }
        }
     
    }

    public void MousePointerUp()
    {
        if (currentLine != null)
        {
            RectTransform rect = GetMouseOverObject();
            // Releasing on the source point, or on a point CanConnect rejects, destroys the line.
            if (rect != null && rect.name != sourceName && CanConnect(rect.name))
            {
                UpdateLine(currentLine, GetPointPosition(rect));
                lines.Add(currentLine.gameObject);
                currentLine = null;
            }

            else
            {
                Destroy(currentLine.gameObject);
                currentLine = null;
            }
        }
    }

    /// <summary>
    /// Two points match when their names agree except for the last character: "ab1" and "ab2" both
    /// reduce to "ab". Both names need at least one character.
    /// </summary>
    bool CanConnect(string targetName)
    {
        if (targetName.Substring(0, targetName.Length - 1) == sourceName.Substring(0, sourceName.Length - 1))
            return true;
        return false;
    }

   

    void Update()
    {
        if (currentLine != null)
        {
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(container, Input.mousePosition, Camera.main, out pos);
            RectTransform rect = GetObjectAtPoint(pos);
            // The source point also passes CanConnect, so hovering over it snaps the line back to
            // zero length.
            if (rect != null && CanConnect(rect.name))
            {
                UpdateLine(currentLine, GetPointPosition(rect));
            }
            else
            {
                UpdateLine(currentLine, pos);
            }
        }
  


    }
}
