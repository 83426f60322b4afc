// Part of the servers' stand-in: the relay that the Photon stand-in's clients talk to (rooms, players, properties, RPC and serialize fan-out).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WordGameServer
{
    /// <summary>
    /// One JSON object a line each way, told apart by "op". From a client:
    /// join {room, create, max, visible, roomProps, name, props} (create: join or create), leave,
    /// player {name, props}, room {props}, rpc {target: Others|MasterClient, view, method, args}, ser {view, data}.
    /// To a client: joined {room, props, actor, master, players: [{id, name, props}]}, joinfail {message},
    /// enter {player}, exit {id, master}, player {id, name, props}, room {props}, and rpc / ser as sent.
    /// Property changes are merged (a null removes the key) and passed on to the others in the room; the first
    /// player in a room is the master, the longest-staying one after it leaves; an empty room is dropped.
    /// </summary>
    public class PhotonRelay
    {
        class Client
        {
            public TcpClient tcp;
            public StreamWriter writer;
            public Room room;
            public int actor;
            public string name = "";
            public JObject props = new JObject ();
        }

        class Room
        {
            public string name;
            public int max;
            public bool visible;
            public JObject props = new JObject ();
            public int lastActor;
            public Client master;
            public readonly List<Client> players = new List<Client> ();
        }

        readonly int port;
        readonly object gate = new object ();
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room> ();
        readonly List<Client> clients = new List<Client> ();
        TcpListener listener;

        public PhotonRelay (int port)
        {
            this.port = port;
        }

        /// <summary>Listens on 127.0.0.1:port; returns once listening.</summary>
        public void Start ()
        {
            TcpListener l = new TcpListener (IPAddress.Loopback, port);
            l.Server.SetSocketOption (SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start ();
            listener = l;
            new Thread (() => Accept (l)) { IsBackground = true, Name = "PhotonRelay" }.Start ();
        }

        /// <summary>Closes the listener and every client, and forgets the rooms.</summary>
        public void Stop ()
        {
            lock (gate)
            {
                if (listener != null)
                    listener.Stop ();
                listener = null;
                foreach (Client c in clients)
                    c.tcp.Close ();
                clients.Clear ();
                rooms.Clear ();
            }
        }

        void Accept (TcpListener l)
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = l.AcceptTcpClient ();
                }
                catch (Exception)
                {
                    return;
                }
                tcp.NoDelay = true;
                Client c = new Client { tcp = tcp, writer = new StreamWriter (tcp.GetStream (), new UTF8Encoding (false)) { AutoFlush = true } };
                lock (gate)
                {
                    if (listener != l)
                    {
                        c.tcp.Close ();
                        return;
                    }
                    clients.Add (c);
                }
                new Thread (() => Serve (c)) { IsBackground = true, Name = "PhotonRelayClient" }.Start ();
            }
        }

        void Serve (Client c)
        {
            try
            {
                StreamReader reader = new StreamReader (c.tcp.GetStream (), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine ()) != null)
                {
                    JObject m = JObject.Load (new JsonTextReader (new StringReader (line)) { DateParseHandling = DateParseHandling.None });
                    lock (gate)
                        Handle (c, m);
                }
            }
            catch (Exception)
            {
            }
            lock (gate)
            {
                Leave (c);
                clients.Remove (c);
                c.tcp.Close ();
            }
        }

        void Handle (Client c, JObject m)
        {
            Room r = c.room;
            switch ((string)m ["op"])
            {
                case "join":
                    Join (c, m);
                    break;
                case "leave":
                    Leave (c);
                    break;
                case "player":
                    c.name = (string)m ["name"] ?? c.name;
                    Merge (c.props, m ["props"]);
                    if (r != null)
                        SendOthers (c, new JObject { ["op"] = "player", ["id"] = c.actor, ["name"] = c.name, ["props"] = m ["props"] });
                    break;
                case "room":
                    if (r == null)
                        break;
                    Merge (r.props, m ["props"]);
                    SendOthers (c, m);
                    break;
                case "rpc":
                case "ser":
                    if (r == null)
                        break;
                    if ((string)m ["target"] == "MasterClient")
                        Send (r.master, m);
                    else
                        SendOthers (c, m);
                    break;
            }
        }

        void Join (Client c, JObject m)
        {
            Leave (c);
            // A missing name gives the room "", shared by every such join; the Photon server makes
            // up a unique name for a room created without one.
            string name = (string)m ["room"] ?? "";
            Room r;
            if (!rooms.TryGetValue (name, out r))
            {
                if ((bool?)m ["create"] != true)
                {
                    Send (c, new JObject { ["op"] = "joinfail", ["message"] = "Game does not exist" });
                    return;
                }
                r = new Room { name = name, max = (int?)m ["max"] ?? 0, visible = (bool?)m ["visible"] ?? true };
                Merge (r.props, m ["roomProps"]);
                rooms [name] = r;
            }
            else if (r.max > 0 && r.players.Count >= r.max)
            {
                Send (c, new JObject { ["op"] = "joinfail", ["message"] = "Game full" });
                return;
            }
            c.room = r;
            c.actor = ++r.lastActor;
            c.name = (string)m ["name"] ?? "";
            c.props = new JObject ();
            Merge (c.props, m ["props"]);
            r.players.Add (c);
            if (r.master == null)
                r.master = c;
            Send (c, new JObject
            {
                ["op"] = "joined", ["room"] = name, ["props"] = r.props, ["actor"] = c.actor, ["master"] = r.master.actor,
                ["players"] = new JArray (r.players.Where (p => p != c).Select (Describe))
            });
            SendOthers (c, new JObject { ["op"] = "enter", ["player"] = Describe (c) });
        }

        void Leave (Client c)
        {
            Room r = c.room;
            if (r == null)
                return;
            c.room = null;
            r.players.Remove (c);
            if (r.players.Count == 0)
            {
                rooms.Remove (r.name);
                return;
            }
            if (r.master == c)
                r.master = r.players [0];
            foreach (Client p in r.players)
                Send (p, new JObject { ["op"] = "exit", ["id"] = c.actor, ["master"] = r.master.actor });
        }

        static JObject Describe (Client c)
        {
            return new JObject { ["id"] = c.actor, ["name"] = c.name, ["props"] = c.props };
        }

        static void Merge (JObject target, JToken changes)
        {
            if (!(changes is JObject))
                return;
            foreach (JProperty p in ((JObject)changes).Properties ())
            {
                if (p.Value.Type == JTokenType.Null)
                    target.Remove (p.Name);
                else
                    target [p.Name] = p.Value.DeepClone ();
            }
        }

        void SendOthers (Client from, JObject m)
        {
            foreach (Client p in from.room.players)
            {
                if (p != from)
                    Send (p, m);
            }
        }

        static void Send (Client c, JObject m)
        {
            try
            {
                c.writer.WriteLine (m.ToString (Formatting.None));
            }
            catch (Exception)
            {
            }
        }
    }
}
