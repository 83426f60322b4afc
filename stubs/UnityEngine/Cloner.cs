// The engine's cloning for Instantiate: the whole hierarchy, serialized fields copied, references inside it pointed at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone (Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, Object> (ReferenceEqualityComparer.Instance);
            GameObject clone = null;
            Engine.Build (() => {
                clone = CloneTree (source, map);
                foreach (KeyValuePair<object, Object> pair in map) {
                    if (pair.Key is Component)
                        CopyFields (pair.Key, pair.Value, pair.Key.GetType (), map);
                }
                clone.name = source.name + "(Clone)";
                clone.transform.SetParent (parent, false);
            });
            return map [original];
        }

        static GameObject CloneTree (GameObject source, Dictionary<object, Object> map)
        {
            GameObject go = new GameObject (source.name);
            go.active = source.active;
            map [source] = go;
            foreach (Component c in source.components) {
                map [c] = c is Transform ? go.transform : go.Attach ((Component)Activator.CreateInstance (c.GetType (), true));
            }
            foreach (Transform child in source.transform.children)
                CloneTree (child.gameObject, map).transform.SetParent (go.transform, false);
            return go;
        }

        static void CopyFields (object from, object to, Type type, Dictionary<object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined (typeof(SerializeField))) || !Serializable (f.FieldType))
                        continue;
                    f.SetValue (to, Copy (f.GetValue (from), map));
                }
            }
        }

        static bool Serializable (Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom (t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank () == 1 && Serializable (t.GetElementType ());
            if (t.IsGenericType)
                return t.GetGenericTypeDefinition () == typeof(List<>) && Serializable (t.GetGenericArguments () [0]);
            // A struct outside the UnityEngine namespace is not copied, so the clone keeps its
            // default value, while Unity also copies user structs marked [Serializable].
            if (t.IsValueType)
                return t.Namespace == "UnityEngine";
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom (t) && !t.IsAbstract && !(t.Namespace ?? string.Empty).StartsWith ("System");
        }

        static object Copy (object value, Dictionary<object, Object> map)
        {
            if (value == null || value is string || value.GetType ().IsValueType)
                return value;
            if (value is Object) {
                Object mapped;
                return map.TryGetValue (value, out mapped) ? mapped : value;
            }
            if (value is Array) {
                Array a = (Array)((Array)value).Clone ();
                for (int i = 0; i < a.Length; i++)
                    a.SetValue (Copy (a.GetValue (i), map), i);
                return a;
            }
            if (value is IList) {
                IList list = (IList)Activator.CreateInstance (value.GetType ());
                foreach (object item in (IList)value)
                    list.Add (Copy (item, map));
                return list;
            }
            object copy = Activator.CreateInstance (value.GetType (), true);
            CopyFields (value, copy, value.GetType (), map);
            return copy;
        }
    }
}
