/*
 * Level-select screen: Start adds one button per level of the current subworld to the scroll
 * content. A coroutine then waits for layout and, when this is the unlocked subworld, scrolls to
 * the highest unlocked level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Bravivio;

public class SelectLevelController : BaseController
{
    public RectTransform mainUI;
    public RectTransform scrollContent;
    public ScrollRect scrollRect;

    protected override void Start ()
    {
        base.Start ();

        int numLevels = Utils.GetNumLevels (GameState.currentWorld, GameState.currentSubWorld);

        for (int i = 0; i < numLevels; i++) {
            GameObject go = GameObject.Instantiate (MonoUtils.instance.levelButton);
            go.transform.SetParent (scrollContent);
            go.transform.localScale = Vector3.one;
            go.transform.SetLocalZ (0);
        }

        StartCoroutine (UpdateGrid ());
    }

    IEnumerator UpdateGrid ()
    {
        // Waiting until end of frame lets layout position the new buttons before their positions
        // are read.
        yield return new WaitForEndOfFrame ();

        if (GameState.currentWorld == Prefs.unlockedWorld && GameState.currentSubWorld == Prefs.unlockedSubWorld) {
            // Child index matches level index because buttons were added in level order.
            Transform t = scrollContent.transform.GetChild (Prefs.unlockedLevel);

            // For example, a button at y −500 in a 400-high viewport gives an offset of 300,
            // bringing it near mid-view.
            float yPos = -t.localPosition.y - scrollRect.GetComponent<RectTransform> ().sizeDelta.y / 2;

            // Clamping keeps the content from scrolling past its top or beyond its own height.
            yPos = Mathf.Clamp (yPos, 0, scrollContent.sizeDelta.y);

            scrollContent.transform.localPosition = new Vector3 (scrollContent.transform.localPosition.x, yPos, scrollContent.transform.localPosition.z);
        }
    }



}
