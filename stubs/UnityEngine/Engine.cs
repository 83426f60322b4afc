// The engine's own loop, which the host drives: scenes registered by name, frames, lifecycle messages,
// coroutines, delayed calls, deferred destruction and layout. Not an engine API; the console host and the tests call it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
        }

        internal static readonly List<Transform> roots = new List<Transform> ();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour> ();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine> ();
        internal static readonly List<Invocation> invokes = new List<Invocation> ();
        static readonly List<Object> destroyQueue = new List<Object> ();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo> ();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew ();
        static double lastFrame;
        static bool suspended;
        static string pendingScene;
        internal static int pendingRequests;

        /// <summary>Runs once at the start of every frame, on the loop (the network stand-ins hand their messages over here).</summary>
        public static event Action OnFrame;

        /// <summary>Exceptions thrown by the game's code, which the engine logs and survives.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception> ();

        public static string SceneName { get; private set; }

        /// <summary>When set, each frame first waits (in real time) for the web requests in flight, so game time does not run ahead of them.</summary>
        public static bool WaitForRequests { get; set; }

        public static void RegisterScene (string name, Action setup)
        {
            scenes [name] = setup;
        }

        /// <summary>The root objects of the scene and the kept ones, in creation order.</summary>
        public static IEnumerable<GameObject> Roots
        {
            get { return roots.Where (t => !t.gameObject.asset).Select (t => t.gameObject).ToList (); }
        }

        /// <summary>Makes an object that belongs to no scene: it gets no messages and only its clones live.</summary>
        public static GameObject MakeAsset (GameObject go)
        {
            go.asset = true;
            Refresh (go);
            return go;
        }

        /// <summary>Runs code that builds objects with messages held back, then wakes what it made in creation order.</summary>
        public static void Build (Action build)
        {
            bool outer = suspended;
            suspended = true;
            try {
                build ();
            } finally {
                suspended = outer;
            }
            if (outer)
                return;
            foreach (Behaviour b in behaviours.ToArray ())
                UpdateState (b);
        }

        /// <summary>Unloads the scene (not the kept objects) and runs the setup registered for the name.</summary>
        public static void LoadScene (string name)
        {
            pendingScene = null;
            foreach (Transform t in roots.ToArray ()) {
                if (!t.gameObject.kept && !t.gameObject.asset)
                    DestroyNow (t.gameObject);
            }
            SceneName = name;
            Time.timeSinceLevelLoad = 0;
            Build (scenes [name]);
        }

        internal static void RequestScene (string name)
        {
            if (!scenes.ContainsKey (name)) {
                Debug.LogError ("Scene '" + name + "' couldn't be loaded");
                return;
            }
            pendingScene = name;
        }

        /// <summary>Destroys everything, kept objects too, and forgets the loop's state.</summary>
        public static void Reset ()
        {
            foreach (Transform t in roots.ToArray ())
                DestroyNow (t.gameObject);
            destroyQueue.Clear ();
            coroutines.Clear ();
            invokes.Clear ();
            Exceptions.Clear ();
            pendingScene = null;
            SceneName = null;
            Time.time = Time.timeSinceLevelLoad = 0;
        }

        public static void Frame (float deltaTime)
        {
            if (WaitForRequests)
                WaitRequests ();
            lastFrame = clock.Elapsed.TotalSeconds;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            OnFrame?.Invoke ();
            RunStarts ();
            foreach (Behaviour b in behaviours.ToArray ()) {
                if (b.isOn && b.started)
                    Call (b, "FixedUpdate");
            }
            foreach (Behaviour b in behaviours.ToArray ()) {
                if (b.isOn && b.started)
                    Call (b, "Update");
            }
            RunCoroutines (false);
            foreach (Invocation i in invokes.ToArray ()) {
                if (i.at <= Time.time) {
                    invokes.Remove (i);
                    if (i.owner != null)
                        Call (i.owner, i.method);
                }
            }
            Layout ();
            RunCoroutines (true);
            foreach (Object o in destroyQueue.ToArray ())
                DestroyNow (o);
            destroyQueue.Clear ();
            if (pendingScene != null)
                LoadScene (pendingScene);
        }

        /// <summary>Runs a frame whose step is the real time since the last frame began.</summary>
        public static void RealFrame ()
        {
            Frame ((float)(clock.Elapsed.TotalSeconds - lastFrame));
        }

        /// <summary>Runs frames for the given game time: fixed steps, or when asked real-time steps paced at the frame rate.</summary>
        public static void Run (float seconds, bool realTime = false, float frameRate = 30)
        {
            float end = Time.time + seconds;
            while (Time.time < end) {
                if (realTime) {
                    RealFrame ();
                    Thread.Sleep ((int)(1000 / frameRate));
                } else {
                    Frame (1 / frameRate);
                }
            }
        }

        /// <summary>Waits, up to 20 s, until no web request is in flight.</summary>
        public static void WaitRequests ()
        {
            DateTime limit = DateTime.Now.AddSeconds (20);
            while (Volatile.Read (ref pendingRequests) > 0 && DateTime.Now < limit)
                Thread.Sleep (1);
        }

        static void RunStarts ()
        {
            bool any = true;
            while (any) {
                any = false;
                foreach (Behaviour b in behaviours.ToArray ()) {
                    if (b.isOn && !b.started) {
                        b.started = true;
                        any = true;
                        Call (b, "Start");
                    }
                }
            }
        }

        static void RunCoroutines (bool endOfFrame)
        {
            var snapshot = coroutines.Select (c => (c, c.yields)).ToArray ();
            foreach (var (c, yields) in snapshot) {
                if (c.yields == yields && c.Ready (endOfFrame))
                    c.Step ();
            }
            coroutines.RemoveAll (c => c.done);
        }

        static void Layout ()
        {
            foreach (Behaviour b in behaviours.ToArray ()) {
                if (b.isOn && b is UI.GridLayoutGroup)
                    ((UI.GridLayoutGroup)b).Arrange ();
            }
        }

        internal static void StopCoroutines (MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) {
                if (c.owner == owner)
                    c.Stop ();
            }
        }

        /// <summary>Brings every behaviour under the object in line with its active state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh (GameObject go)
        {
            if (suspended)
                return;
            foreach (Component c in go.components.ToArray ()) {
                if (c is Behaviour)
                    UpdateState ((Behaviour)c);
            }
            foreach (Transform child in go.transform.children.ToArray ())
                Refresh (child.gameObject);
        }

        internal static void UpdateState (Behaviour b)
        {
            if (suspended || b.destroyed)
                return;
            if (!b.awoken && Live (b.gameObject)) {
                b.awoken = true;
                Call (b, "Awake");
            }
            bool on = !b.destroyed && b.awoken && Live (b.gameObject) && b.enabled;
            if (on && !b.isOn) {
                b.isOn = true;
                Call (b, "OnEnable");
            } else if (!on && b.isOn) {
                b.isOn = false;
                Call (b, "OnDisable");
            }
            if (b is MonoBehaviour && !Live (b.gameObject))
                StopCoroutines ((MonoBehaviour)b);
        }

        static bool Live (GameObject go)
        {
            Transform root = go.transform;
            while (root.parent != null)
                root = root.parent;
            return !root.gameObject.asset && go.activeInHierarchy;
        }

        internal static void QueueDestroy (Object o)
        {
            if (!destroyQueue.Contains (o))
                destroyQueue.Add (o);
        }

        static void DestroyNow (Object o)
        {
            if (o.destroyed)
                return;
            GameObject go = o as GameObject;
            if (go != null) {
                foreach (Transform child in go.transform.children.ToArray ())
                    DestroyNow (child.gameObject);
                foreach (Component c in go.components.ToArray ())
                    DestroyComponent (c);
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove (go.transform);
                roots.Remove (go.transform);
                go.destroyed = true;
            } else if (o is Transform) {
                Debug.LogError ("Can't destroy a Transform component; destroy its GameObject instead");
            } else if (o is Component) {
                DestroyComponent ((Component)o);
                ((Component)o).gameObject.components.Remove ((Component)o);
            } else {
                o.destroyed = true;
            }
        }

        static void DestroyComponent (Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null) {
                if (b.isOn) {
                    b.isOn = false;
                    Call (b, "OnDisable");
                }
                if (b.awoken)
                    Call (b, "OnDestroy");
                if (b is MonoBehaviour)
                    StopCoroutines ((MonoBehaviour)b);
                behaviours.Remove (b);
                invokes.RemoveAll (i => i.owner == b);
            }
            c.destroyed = true;
        }

        /// <summary>The script's own method of that name taking that many arguments, public or not, as the engine's messages find it.</summary>
        internal static MethodInfo FindMethod (Type type, string name, int arguments = 0)
        {
            MethodInfo m;
            if (methods.TryGetValue ((type, name, arguments), out m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault (x => x.Name == name && x.GetParameters ().Length == arguments);
            methods [(type, name, arguments)] = m;
            return m;
        }

        /// <summary>Calls the method on every active script that has it (how the network stand-ins deliver their callbacks).</summary>
        internal static void Broadcast (string name, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray ()) {
                MethodInfo m = b.isOn && b is MonoBehaviour ? FindMethod (b.GetType (), name, args.Length) : null;
                if (m != null)
                    Call (b, m, args);
            }
        }

        internal static void Call (Component target, string name)
        {
            MethodInfo m = FindMethod (target.GetType (), name);
            if (m != null)
                Call (target, m);
        }

        internal static void Call (object target, MethodInfo m, params object[] args)
        {
            try {
                object result = m.Invoke (target, args);
                if (result is System.Collections.IEnumerator && target is MonoBehaviour)
                    ((MonoBehaviour)target).StartCoroutine ((System.Collections.IEnumerator)result);
            } catch (TargetInvocationException e) {
                Report (e.InnerException);
            }
        }

        internal static void Report (Exception e)
        {
            Exceptions.Add (e);
            Debug.LogError (e.ToString ());
        }
    }
}
