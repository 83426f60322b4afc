// The console host: runs the engine loop in real time at about 30 frames a second and turns typed commands into taps and calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each command resolves a path to a GameObject and then works on that object's components by type
/// name through reflection, so the host keeps no state of its own.
/// </summary>
public static class Host
{
    /// <summary>
    /// Frames per second; the input wait also derives from it, as (int)(1000 / 30) = 33 ms per
    /// poll.
    /// </summary>
    const float FrameRate = 30;

    /// <summary>Reads commands from standard input until quit or the input ends, running frames meanwhile.</summary>
    public static void Run ()
    {
        // A background thread feeds lines into a blocking queue so the main thread can keep
        // running frames while no input arrives; IsBackground lets the process exit while ReadLine
        // is still blocked.
        var lines = new BlockingCollection<string> ();
        new Thread (() => {
            string line;
            while ((line = Console.ReadLine ()) != null)
                lines.Add (line);
            // CompleteAdding at the end of input makes IsCompleted true once the queue drains,
            // which ends the loop.
            lines.CompleteAdding ();
        }) { IsBackground = true }.Start ();
        while (!lines.IsCompleted) {
            string command;
            // A frame runs only when the 33 ms wait times out, so a burst of queued commands
            // executes with no frames between them.
            if (lines.TryTake (out command, (int)(1000 / FrameRate))) {
                if (command.Trim () == "quit")
                    return;
                Console.WriteLine (Execute (command));
            } else {
                Engine.RealFrame ();
            }
        }
    }

    public static string Execute (string line)
    {
        // The split yields at most three words, so the third keeps its inner spaces: "call a/b C.M
        // 1 2" gives "call", "a/b" and "C.M 1 2".
        string[] words = line.Trim ().Split (' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return string.Empty;
        // Any exception, including the index error from a missing argument, becomes an "error:"
        // reply, so one bad command never stops the loop.
        try {
            switch (words [0]) {
            case "show":
                // show takes everything after "show " on the trimmed line, so a path may itself
                // contain spaces.
                return Show (words.Length > 1 ? line.Trim ().Substring (5).Trim () : null);
            case "tap":
                return Tap (Find (words [1]));
            case "call":
                return Call (Find (words [1]), words [2]);
            case "set":
                return Set (Find (words [1]), words [2]);
            case "type":
                // A type command with no text clears the field.
                Find (words [1]).GetComponent<InputField> ().text = words.Length > 2 ? words [2] : string.Empty;
                return "ok";
            case "pointer":
                Input.mousePosition = new Vector3 (Number (words [1]), Number (words [2]));
                return "ok";
            case "wait":
                Engine.Run (Number (words [1]), true, FrameRate);
                return "ok";
            case "scene":
                return Engine.SceneName;
            default:
                return "commands: show [path], tap path, call path Component.Method [args], set path Component.member value, type path text, pointer x y, wait seconds, scene, quit";
            }
        } catch (Exception e) {
            // Reflection wraps exceptions thrown by invoked methods in TargetInvocationException,
            // so the inner message is reported instead.
            return "error: " + (e is TargetInvocationException ? e.InnerException : e).Message;
        }
    }

    static float Number (string s)
    {
        // The invariant culture keeps "." as the decimal point whatever the machine's locale.
        return float.Parse (s, CultureInfo.InvariantCulture);
    }

    /// <summary>A path is names joined by '/'; the first may be any active object's, and #N is the N-th child.</summary>
    public static GameObject Find (string path)
    {
        string[] steps = path.Split ('/');
        // The first step is searched across all active objects breadth first, so the shallowest
        // match wins; later steps look only at direct children.
        GameObject go = Active ().FirstOrDefault (o => o.name == steps [0]);
        for (int i = 1; go != null && i < steps.Length; i++) {
            Transform t = go.transform;
            if (steps [i].StartsWith ("#")) {
                // #N picks a child by position and may reach an inactive child; an index out of
                // range gives null and then the "no object at" error.
                int n = int.Parse (steps [i].Substring (1));
                go = n < t.childCount ? t.GetChild (n).gameObject : null;
            } else {
                // Among children with the same name, an active one is preferred; ties keep sibling
                // order because OrderBy is stable.
                go = Children (t).Select (c => c.gameObject).Where (c => c.name == steps [i]).OrderBy (c => c.activeInHierarchy ? 0 : 1).FirstOrDefault ();
            }
        }
        if (go == null)
            throw new ArgumentException ("no object at " + path);
        return go;
    }

    static IEnumerable<Transform> Children (Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
            yield return t.GetChild (i);
    }

    /// <summary>Active objects, breadth first from the roots.</summary>
    static IEnumerable<GameObject> Active ()
    {
        // Only objects active in themselves are queued, and their children likewise, so nothing
        // under an inactive parent is ever reached.
        var queue = new Queue<GameObject> (Engine.Roots.Where (g => g.activeSelf));
        while (queue.Count > 0) {
            GameObject go = queue.Dequeue ();
            yield return go;
            foreach (Transform child in Children (go.transform).Where (c => c.gameObject.activeSelf))
                queue.Enqueue (child.gameObject);
        }
    }

    public static string Show (string path)
    {
        var text = new StringBuilder ();
        if (path == null) {
            foreach (GameObject root in Engine.Roots.Where (g => g.activeSelf))
                Show (root, 0, text, root.name);
        } else {
            GameObject go = Find (path);
            Show (go, 0, text, path);
        }
        return text.ToString ().TrimEnd ();
    }

    static void Show (GameObject go, int depth, StringBuilder text, string step)
    {
        // Each entry is indented two spaces per depth level and starts with the step used to reach
        // it, so children appear as "#i name", ready to reuse in a path.
        text.Append (new string (' ', 2 * depth)).Append (step);
        Vector3 p = go.transform.position;
        // The position is printed only when x or y is non-zero, to at most one decimal place.
        if (p.x != 0 || p.y != 0)
            text.Append (" @").Append (p.x.ToString ("0.#", CultureInfo.InvariantCulture)).Append (',').Append (p.y.ToString ("0.#", CultureInfo.InvariantCulture));
        // The else-if chain appends at most one item per component, while colour, rotation and
        // fill are checked separately, so a single Image can add its sprite, colour and fill.
        foreach (Component c in go.GetComponents<Component> ()) {
            if (c is Text)
                text.Append (" \"").Append (((Text)c).text).Append ('"');
            else if (c is TextMeshProUGUI)
                text.Append (" \"").Append (((TextMeshProUGUI)c).text).Append ('"');
            else if (c is InputField)
                text.Append (" [").Append (((InputField)c).text).Append (']');
            else if (c is Toggle)
                text.Append (((Toggle)c).isOn ? " (on)" : " (off)");
            else if (c is Image && ((Image)c).sprite != null)
                text.Append (" <").Append (((Image)c).sprite.name).Append ('>');
            else if (c is Button && !((Button)c).enabled)
                text.Append (" (disabled)");
            else if (c is Spine.Unity.SkeletonAnimation)
                text.Append (" {").Append (((Spine.Unity.SkeletonAnimation)c).AnimationName).Append ('}');
            // Any Graphic whose colour is not pure white shows that colour, including Text
            // components.
            if (c is Graphic && ((Graphic)c).color != Color.white)
                text.Append (' ').Append (((Graphic)c).color);
            // rotation.z is the quaternion's z component, not an angle.
            if (c is Transform && ((Transform)c).rotation.z != 0)
                text.Append (" rotation=").Append (((Transform)c).rotation);
            if (c is Image && ((Image)c).fillAmount < 1)
                text.Append (" fill=").Append (((Image)c).fillAmount.ToString ("0.##", CultureInfo.InvariantCulture));
        }
        text.AppendLine ();
        for (int i = 0; i < go.transform.childCount; i++) {
            GameObject child = go.transform.GetChild (i).gameObject;
            // Inactive children are skipped but still counted by i, so "#i" always matches the
            // GetChild position.
            if (child.activeSelf)
                Show (child, depth + 1, text, "#" + i + " " + child.name);
        }
    }

    public static string Tap (GameObject go)
    {
        Button b = go.GetComponent<Button> ();
        if (b == null || !b.isActiveAndEnabled)
            return "not a button that can be tapped";
        // The onClick listeners are invoked directly, with no pointer event involved.
        b.onClick.Invoke ();
        return "ok";
    }

    static (Component, string) Member (GameObject go, string spec)
    {
        string[] parts = spec.Split ('.');
        // The component is matched by its short type name, and the first match wins; a spec
        // without a dot makes parts[1] throw.
        Component c = go.GetComponents<Component> ().FirstOrDefault (x => x.GetType ().Name == parts [0]);
        if (c == null)
            throw new ArgumentException ("no " + parts [0] + " on " + go.name);
        return (c, parts [1]);
    }

    static object Convert (string value, Type type)
    {
        // Enums parse by name or number; everything else goes through ChangeType, so only
        // IConvertible types such as int, float, bool and string work.
        return type.IsEnum ? Enum.Parse (type, value) : System.Convert.ChangeType (value, type, CultureInfo.InvariantCulture);
    }

    static string Call (GameObject go, string rest)
    {
        string[] words = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries);
        var (c, name) = Member (go, words [0]);
        // The first method found with that name and the given argument count is used, public or
        // not.
        MethodInfo m = c.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First (x => x.Name == name && x.GetParameters ().Length == words.Length - 1);
        object result = m.Invoke (c, m.GetParameters ().Select ((p, i) => Convert (words [i + 1], p.ParameterType)).ToArray ());
        // An IEnumerator result is started as a coroutine on the component, which then has to be a
        // MonoBehaviour.
        if (result is System.Collections.IEnumerator)
            ((MonoBehaviour)c).StartCoroutine ((System.Collections.IEnumerator)result);
        // A void method returns null from Invoke, which gives the reply "ok".
        return result == null || result is System.Collections.IEnumerator ? "ok" : result.ToString ();
    }

    static string Set (GameObject go, string rest)
    {
        // The text is split only once, so the value may contain spaces.
        string[] words = rest.Split (' ', 2);
        var (c, name) = Member (go, words [0]);
        // A field, public or not, is tried before a public property of that name; if neither
        // exists, p is null and the exception becomes an error reply.
        FieldInfo f = c.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f != null) {
            f.SetValue (c, Convert (words [1], f.FieldType));
        } else {
            PropertyInfo p = c.GetType ().GetProperty (name);
            p.SetValue (c, Convert (words [1], p.PropertyType));
        }
        return "ok";
    }
}
