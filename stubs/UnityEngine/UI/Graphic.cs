// Stand-in for the engine's UI Graphic: a coloured element; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool IsActive ()
        {
            return isActiveAndEnabled;
        }
    }
}
