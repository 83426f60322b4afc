// Stand-in for the engine's UI InputField: the host types into it.
namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        [SerializeField] string m_Text = string.Empty;
        public bool readOnly;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
