// Stand-in for the engine's UI GridLayoutGroup: at the end of each frame its active children are laid out in rows from the top.
namespace UnityEngine.UI
{
    /// <summary>
    /// Places active children in centred rows of as many cells as fit, without Unity's padding,
    /// start-corner or alignment settings.
    /// </summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2 (100, 100);
        public Vector2 spacing;

        internal void Arrange ()
        {
            RectTransform rect = (RectTransform)transform;
            int columns = Mathf.Max (1, Mathf.FloorToInt ((rect.sizeDelta.x + spacing.x) / (cellSize.x + spacing.x)));
            int count = 0;
            foreach (Transform child in rect.children) {
                if (!child.gameObject.activeSelf)
                    continue;
                int row = count / columns, col = count % columns;
                ((RectTransform)child).anchoredPosition = new Vector2 ((col - (columns - 1) / 2f) * (cellSize.x + spacing.x), -(row * (cellSize.y + spacing.y) + cellSize.y / 2));
                count++;
            }
            ContentSizeFitter fitter = GetComponent<ContentSizeFitter> ();
            int rows = (count + columns - 1) / columns;
            if (fitter != null && fitter.enabled)
                rect.sizeDelta = new Vector2 (rect.sizeDelta.x, Mathf.Max (0, rows * (cellSize.y + spacing.y) - spacing.y));
        }
    }
}
