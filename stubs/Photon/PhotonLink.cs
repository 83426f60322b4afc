// Stand-in for Photon: the client's connection to the relay in stubs/server, one JSON message a line, read on a thread of its own.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class PhotonLink
{
    readonly string host;
    readonly int port;
    readonly object gate = new object ();
    TcpClient client;
    StreamWriter writer;
    bool closed;

    /// <summary>address is host:port (PHOTON_SERVER).</summary>
    internal PhotonLink (string address)
    {
        int colon = address.LastIndexOf (':');
        host = colon < 0 ? address : address.Substring (0, colon);
        port = colon < 0 ? 5055 : int.Parse (address.Substring (colon + 1));
    }

    /// <summary>Connects in the background; received gets {"op":"connected"} or {"op":"failed"}, then each message, then {"op":"lost"}.</summary>
    internal void Open (Action<JObject> received)
    {
        new Thread (() => Run (received)) { IsBackground = true, Name = "PhotonLink" }.Start ();
    }

    void Run (Action<JObject> received)
    {
        TcpClient c = new TcpClient { NoDelay = true };
        try
        {
            if (!c.ConnectAsync (host, port).Wait (5000))
                throw new TimeoutException ();
            lock (gate)
            {
                if (closed)
                    throw new ObjectDisposedException ("PhotonLink");
                client = c;
                writer = new StreamWriter (c.GetStream (), new UTF8Encoding (false)) { AutoFlush = true };
            }
        }
        catch (Exception)
        {
            c.Close ();
            received (Op ("failed"));
            return;
        }
        received (Op ("connected"));
        try
        {
            StreamReader reader = new StreamReader (c.GetStream (), Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine ()) != null)
                received (Parse (line));
        }
        catch (Exception)
        {
        }
        received (Op ("lost"));
    }

    internal void Send (JObject message)
    {
        lock (gate)
        {
            if (writer == null)
                return;
            try
            {
                writer.WriteLine (message.ToString (Formatting.None));
            }
            catch (Exception)
            {
                Close ();
            }
        }
    }

    internal void Close ()
    {
        lock (gate)
        {
            closed = true;
            writer = null;
            if (client != null)
                client.Close ();
        }
    }

    internal static JObject Op (string op)
    {
        return new JObject { ["op"] = op };
    }

    internal static JObject Parse (string line)
    {
        return JObject.Load (new JsonTextReader (new StringReader (line)) { DateParseHandling = DateParseHandling.None });
    }

    /// <summary>A value for the wire: a Hashtable becomes an object (keys as strings), an object[] an array.</summary>
    internal static JToken ToJson (object value)
    {
        if (value is Hashtable)
        {
            JObject o = new JObject ();
            foreach (var e in (Hashtable)value)
                o [e.Key.ToString ()] = ToJson (e.Value);
            return o;
        }
        if (value is object[])
            return new JArray (((object[])value).Select (ToJson));
        return value == null ? JValue.CreateNull () : JToken.FromObject (value);
    }

    /// <summary>A value off the wire: string, int (long if too big), float, bool, null, object[] or Hashtable.</summary>
    internal static object FromJson (JToken t)
    {
        switch (t.Type)
        {
            case JTokenType.Object:
                Hashtable h = new Hashtable ();
                foreach (JProperty p in ((JObject)t).Properties ())
                    h [p.Name] = FromJson (p.Value);
                return h;
            case JTokenType.Array:
                return t.Select (FromJson).ToArray ();
            case JTokenType.Integer:
                long l = (long)t;
                // Any integer that fits comes back as int, so a byte, short or small long changes
                // type on the way, and the next case turns a double into a float, while Photon
                // delivers each number as the type that was sent.
                return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
            case JTokenType.Float:
                return (float)t;
            case JTokenType.Boolean:
                return (bool)t;
            case JTokenType.Null:
                return null;
            default:
                return t.ToString ();
        }
    }
}
