// Stand-in for the engine's GameObject: active state, components and messages; its transform is always a RectTransform.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component> ();
        internal bool active = true;
        internal bool kept;
        internal bool asset;
        readonly RectTransform rectTransform;

        public GameObject () : this ("New Game Object")
        {
        }

        public GameObject (string name)
        {
            this.name = name;
            rectTransform = new RectTransform ();
            rectTransform.gameObject = this;
            components.Add (rectTransform);
            Engine.roots.Add (rectTransform);
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive (bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.Refresh (this);
        }

        public T GetComponent<T> ()
        {
            foreach (Component c in components) {
                if (c is T && !c.destroyed)
                    return (T)(object)c;
            }
            return default (T);
        }

        public Component GetComponent (Type type)
        {
            return components.Find (c => type.IsInstanceOfType (c) && !c.destroyed);
        }

        public T[] GetComponents<T> ()
        {
            return components.FindAll (c => c is T && !c.destroyed).ConvertAll (c => (T)(object)c).ToArray ();
        }

        /// <summary>Depth first from this object, which is always searched, into the children that are active.</summary>
        public T GetComponentInChildren<T> ()
        {
            T found = GetComponent<T> ();
            if (found != null)
                return found;
            foreach (Transform child in transform.children) {
                if (child.gameObject.activeSelf)
                    found = child.gameObject.GetComponentInChildren<T> ();
                if (found != null)
                    return found;
            }
            return default (T);
        }

        public T[] GetComponentsInChildren<T> (bool includeInactive = false)
        {
            List<T> list = new List<T> ();
            Collect (list, includeInactive);
            return list.ToArray ();
        }

        void Collect<T> (List<T> list, bool includeInactive)
        {
            list.AddRange (GetComponents<T> ());
            foreach (Transform child in transform.children) {
                if (includeInactive || child.gameObject.activeSelf)
                    child.gameObject.Collect (list, includeInactive);
            }
        }

        public T AddComponent<T> () where T : Component
        {
            return (T)AddComponent (typeof(T));
        }

        public Component AddComponent (Type type)
        {
            Component c = Attach ((Component)Activator.CreateInstance (type, true));
            if (c is Behaviour)
                Engine.UpdateState ((Behaviour)c);
            return c;
        }

        internal Component Attach (Component c)
        {
            c.gameObject = this;
            components.Add (c);
            if (c is Behaviour)
                Engine.behaviours.Add ((Behaviour)c);
            return c;
        }

        public void SendMessage (string methodName)
        {
            SendMessage (methodName, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage (string methodName, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy) {
                foreach (Component c in components.ToArray ()) {
                    MethodInfo m = c is MonoBehaviour ? Engine.FindMethod (c.GetType (), methodName) : null;
                    if (m != null) {
                        received = true;
                        Engine.Call (c, m);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError ("SendMessage " + methodName + " has no receiver on " + name);
        }
    }
}
