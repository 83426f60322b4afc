// Stand-in for the engine's RectTransform: the anchored position is the local x,y and the rect comes from sizeDelta and pivot.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2 (100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2 (0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMin = new Vector2 (0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2 (0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3 (value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Rect rect
        {
            // The size here is always sizeDelta, whatever the anchors; in Unity that holds only
            // while anchorMin equals anchorMax, and stretched anchors add part of the parent's
            // size.
            get { return new Rect (-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }
    }
}
