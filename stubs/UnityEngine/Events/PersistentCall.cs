// Stand-in for the engine's stored event call: a target, the name of its method and an optional argument.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;

        public void Invoke ()
        {
            if (target == null)
                return;
            MethodInfo m = target.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault (x => x.Name == methodName && x.GetParameters ().Length == (argument == null ? 0 : 1));
            if (m == null) {
                Debug.LogError ("No method " + methodName + " on " + target);
                return;
            }
            object[] args = null;
            if (argument != null) {
                Type t = m.GetParameters () [0].ParameterType;
                args = new object[] { t.IsEnum ? Enum.Parse (t, argument) : Convert.ChangeType (argument, t, CultureInfo.InvariantCulture) };
            }
            Engine.Call (target, m, args);
        }
    }
}
