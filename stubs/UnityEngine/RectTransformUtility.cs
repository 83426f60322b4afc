// Stand-in for the engine's RectTransformUtility, in the flat positions of this stand-in (world = parent's + local).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }

        public static Bounds CalculateRelativeRectTransformBounds (Transform root, Transform child)
        {
            return new Bounds (child.position - root.position, ((RectTransform)child).sizeDelta);
        }
    }
}
