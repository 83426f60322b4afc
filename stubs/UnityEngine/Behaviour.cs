// Stand-in for the engine's Behaviour: a component that can be enabled; the engine keeps its lifecycle state.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken;
        internal bool isOn;
        internal bool started;

        public bool enabled
        {
            get { return m_Enabled; }
            set {
                m_Enabled = value;
                Engine.UpdateState (this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isOn; }
        }
    }
}
