/*
 * Progress bar that sets its RectTransform width to the share of current over target, redrawing
 * whenever current is assigned.
 */
using UnityEngine;

public class ExtraProgress : MonoBehaviour
{
    public float target = 0;
    public float _current = 0;

    public float current {
        get { return _current; }
        set {
            _current = value;
            UpdateUI ();
        }
    }

    RectTransform rt;
    public float maxWidth = 0;

    void Awake ()
    {
        rt = GetComponent<RectTransform> ();
        // Full width is read once here, so later widths scale from this.
        maxWidth = rt.rect.width;
    }

    void UpdateUI ()
    {
        if (target == 0)
            return;

        // For example, current 3 and target 4 give 0.75 of maxWidth.
        float clamped = Mathf.Clamp (current / target, 0, 1);

        rt.sizeDelta = new Vector2 (maxWidth * clamped, rt.rect.height);
    }
}
