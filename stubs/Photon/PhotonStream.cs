// Stand-in for Photon PUN's PhotonStream: the values a view's scripts write on the master and read on the others.
using System.Collections.Generic;

public class PhotonStream
{
    readonly List<object> values;
    int next;

    internal PhotonStream (bool writing, object[] data)
    {
        isWriting = writing;
        values = data == null ? new List<object> () : new List<object> (data);
    }

    public bool isWriting { get; }

    public bool isReading
    {
        get { return !isWriting; }
    }

    public void SendNext (object obj)
    {
        values.Add (obj);
    }

    public object ReceiveNext ()
    {
        return next < values.Count ? values [next++] : null;
    }

    internal object[] ToArray ()
    {
        return values.ToArray ();
    }
}
