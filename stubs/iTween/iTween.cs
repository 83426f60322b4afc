// Stand-in for iTween: moves along a path or scales over game time, then sends oncomplete to its target.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3[] path;
    Vector3 fromScale, toScale;
    bool scaling;
    float time, elapsed;
    string oncomplete;
    GameObject oncompletetarget;

    public static Hashtable Hash (params object[] args)
    {
        Hashtable hash = new Hashtable ();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash [args [i]] = args [i + 1];
        return hash;
    }

    public static void MoveTo (GameObject target, Hashtable args)
    {
        iTween tween = Launch (target, args);
        tween.path = (Vector3[])args ["path"];
    }

    public static void ScaleTo (GameObject target, Hashtable args)
    {
        iTween tween = Launch (target, args);
        tween.scaling = true;
        tween.fromScale = target.transform.localScale;
        tween.toScale = (Vector3)args ["scale"];
    }

    public static void ScaleTo (GameObject target, Vector3 scale, float time)
    {
        ScaleTo (target, Hash ("scale", scale, "time", time));
    }

    static iTween Launch (GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween> ();
        tween.time = System.Convert.ToSingle (args ["time"] ?? 1f);
        tween.oncomplete = (string)args ["oncomplete"];
        tween.oncompletetarget = (GameObject)args ["oncompletetarget"] ?? target;
        return tween;
    }

    void Update ()
    {
        elapsed += Time.deltaTime;
        // Progress is linear in time with no easing; iTween eases by default.
        float t = time > 0 ? Mathf.Clamp01 (elapsed / time) : 1;
        if (scaling) {
            transform.localScale = Vector3.Lerp (fromScale, toScale, t);
        } else {
            // The position moves on straight segments between the points; iTween moves along a
            // curve through them.
            float along = t * (path.Length - 1);
            int i = Mathf.Min (Mathf.FloorToInt (along), path.Length - 2);
            transform.position = path.Length == 1 ? path [0] : Vector3.Lerp (path [i], path [i + 1], along - i);
        }
        if (t >= 1) {
            Destroy (this);
            if (oncomplete != null)
                oncompletetarget.SendMessage (oncomplete, SendMessageOptions.DontRequireReceiver);
        }
    }
}
