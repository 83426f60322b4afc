// Stand-in for Photon PUN's PhotonView: a scene view, known by the same viewID on every client, whose scripts get RPCs and serialize.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID = 1;

    public void RPC (string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC (this, methodName, target, parameters ?? new object[0]);
    }

    internal static PhotonView Find (int id)
    {
        return Engine.behaviours.OfType<PhotonView> ().FirstOrDefault (v => v.isOn && v.viewID == id);
    }

    internal static IEnumerable<PhotonView> Active ()
    {
        return Engine.behaviours.OfType<PhotonView> ().Where (v => v.isOn).ToList ();
    }

    /// <summary>Calls the [PunRPC] method of that name on every script of the object, each argument converted to its parameter's type.</summary>
    internal void Execute (string method, object[] args)
    {
        bool found = false;
        foreach (UnityEngine.MonoBehaviour script in gameObject.components.OfType<UnityEngine.MonoBehaviour> ().ToList ())
        {
            MethodInfo m = script.destroyed ? null : Engine.FindMethod (script.GetType (), method, args.Length);
            if (m == null || !m.IsDefined (typeof (PunRPC), true))
                continue;
            found = true;
            ParameterInfo[] ps = m.GetParameters ();
            object[] typed = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                typed [i] = Convert (args [i], ps [i].ParameterType);
            Engine.Call (script, m, typed);
        }
        if (!found)
            Debug.LogError ("PhotonView " + viewID + " has no method \"" + method + "\" marked with [PunRPC] that takes " + args.Length + " arguments");
    }

    static object Convert (object value, Type type)
    {
        if (value == null || type.IsInstanceOfType (value))
            return value;
        return System.Convert.ChangeType (value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Lets every active observing script of the object write to (master) or read from (others) one stream, in order.</summary>
    internal object[] Serialize (object[] received)
    {
        PhotonStream stream = new PhotonStream (received == null, received);
        foreach (IPunObservable o in gameObject.components.Where (c => c is IPunObservable && c is Behaviour && ((Behaviour)c).isOn).ToList ())
        {
            try
            {
                o.OnPhotonSerializeView (stream, new PhotonMessageInfo ());
            }
            catch (Exception e)
            {
                Engine.Report (e);
            }
        }
        return stream.ToArray ();
    }
}
