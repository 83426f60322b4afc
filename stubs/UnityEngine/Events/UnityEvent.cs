// Stand-in for the engine's UnityEvent: stored calls (copied with their object when it is cloned) and listeners added at run time.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall> ();
        readonly List<UnityAction> listeners = new List<UnityAction> ();

        public void AddListener (UnityAction call)
        {
            listeners.Add (call);
        }

        /// <summary>What a scene's author wires in the editor: a call kept with the object and pointed at the clone's part when it is cloned.</summary>
        public void AddPersistentListener (UnityAction call)
        {
            m_PersistentCalls.Add (new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
        }

        public void AddPersistentListener<T> (UnityAction<T> call, T argument)
        {
            m_PersistentCalls.Add (new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, argument = Convert.ToString (argument, CultureInfo.InvariantCulture) });
        }

        public void Invoke ()
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray ())
                c.Invoke ();
            foreach (UnityAction a in listeners.ToArray ()) {
                try {
                    a ();
                } catch (Exception e) {
                    Engine.Report (e);
                }
            }
        }
    }
}
