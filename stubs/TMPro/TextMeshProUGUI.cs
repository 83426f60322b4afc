// Stand-in for TextMesh Pro's UI text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField] string m_text = string.Empty;
        public float fontSize = 36;

        public string text
        {
            get { return m_text; }
            // Unlike TextMesh Pro, setting text redraws nothing.
            set { m_text = value ?? string.Empty; }
        }
    }
}
