// Stand-in for the engine's UnityEngine.Object: names, cloning, deferred destruction and the engine's null test.
namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static T Instantiate<T> (T original) where T : Object
        {
            return (T)Cloner.Clone (original, null);
        }

        public static T Instantiate<T> (T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone (original, parent);
        }

        public static void Destroy (Object obj)
        {
            if (obj != null)
                Engine.QueueDestroy (obj);
        }

        public static void DontDestroyOnLoad (Object target)
        {
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            // Any GameObject is marked, root or not, while Unity applies DontDestroyOnLoad only to
            // root objects and warns for a child.
            go.kept = true;
        }

        public static bool operator == (Object a, Object b)
        {
            bool aNull = ReferenceEquals (a, null) || a.destroyed;
            bool bNull = ReferenceEquals (b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals (a, b);
        }

        public static bool operator != (Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool (Object o)
        {
            return o != null;
        }

        public override string ToString ()
        {
            return name + " (" + GetType ().Name + ")";
        }
    }
}
