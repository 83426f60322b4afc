// Part of the stand-in for the game's servers: the HTTP listener, content, location and translate.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace WordGameServer
{
    public class GameServer
    {
        const string ServicePath = "/services/WordGame/";
        const string ContentPath = "/services/Content/";
        static readonly string[] ImageDirs = { "png30/", "png100/", "avatars/", "puzzles/", "matches/", "compounds/", "wordpics/" };
        static readonly Lazy<HashSet<string>> Dictionary = new Lazy<HashSet<string>> (LoadDictionary);

        readonly int httpPort;
        readonly PhotonRelay relay;
        readonly WordGameService service;
        readonly byte[] blankPng;
        readonly byte[] silentWav = SilentWav ();
        HttpListener listener;
        Thread thread;

        /// <summary>The service calls received, as "Name?field=value&amp;...", oldest first.</summary>
        public readonly List<string> Calls = new List<string> ();

        public GameServer (int httpPort, int photonPort, double botAfterSeconds)
        {
            this.httpPort = httpPort;
            string data = Path.Combine (AppContext.BaseDirectory, "data");
            service = new WordGameService (data, botAfterSeconds);
            blankPng = File.ReadAllBytes (Path.Combine (data, "blank.png"));
            relay = new PhotonRelay (photonPort);
        }

        public void Start ()
        {
            listener = new HttpListener ();
            listener.Prefixes.Add ("http://127.0.0.1:" + httpPort + "/");
            listener.Prefixes.Add ("http://localhost:" + httpPort + "/");
            try
            {
                listener.Start ();
            }
            catch (HttpListenerException)
            {
                listener.Close ();
                listener = new HttpListener ();
                listener.Prefixes.Add ("http://127.0.0.1:" + httpPort + "/");
                listener.Start ();
            }
            HttpListener l = listener;
            thread = new Thread (() => Listen (l)) { IsBackground = true, Name = "WordGameServer" };
            thread.Start ();
            relay.Start ();
        }

        public void Stop ()
        {
            relay.Stop ();
            if (listener != null)
            {
                try
                {
                    listener.Stop ();
                    listener.Close ();
                }
                catch (ObjectDisposedException)
                {
                }
                listener = null;
            }
            if (thread != null)
            {
                thread.Join (2000);
                thread = null;
            }
        }

        void Listen (HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext ();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem (_ => Serve (ctx));
            }
        }

        void Serve (HttpListenerContext ctx)
        {
            try
            {
                Answer (ctx.Request, ctx.Response);
            }
            catch (Exception e)
            {
                try
                {
                    Send (ctx.Response, 500, "text/plain", Encoding.UTF8.GetBytes (e.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        void Answer (HttpListenerRequest req, HttpListenerResponse res)
        {
            string path = req.Url.AbsolutePath;
            NameValueCollection f = Fields (req);
            string text = null;
            if (path == ServicePath + "GetService")
            {
                string host = "http://" + (req.Headers ["Host"] ?? req.Url.Authority);
                text = host + "/services/WordGame\r\n" + host + "/ip2location";
            }
            else if (path.StartsWith (ServicePath))
            {
                lock (Calls)
                    Calls.Add (path.Substring (ServicePath.Length) + "?" + string.Join ("&", f.AllKeys.Select (k => k + "=" + f [k])));
                text = service.Handle (path.Substring (ServicePath.Length), f);
            }
            else if (path == "/ip2location")
            {
                text = service.Location;
            }
            else if (path == "/translate")
            {
                text = Translate (f ["q"] ?? "");
            }
            else if (path.StartsWith (ContentPath))
            {
                string file = Uri.UnescapeDataString (path.Substring (ContentPath.Length));
                if (ImageDirs.Any (d => file.StartsWith (d)))
                {
                    // Every image under these folders gets the same blank PNG and every music file
                    // the same short silent WAV, whatever file is asked for.
                    Send (res, 200, "image/png", blankPng);
                    return;
                }
                if (file.StartsWith ("musics/"))
                {
                    Send (res, 200, "audio/wav", silentWav);
                    return;
                }
            }
            if (text == null)
            {
                Send (res, 404, "text/plain", Encoding.UTF8.GetBytes ("Not found"));
            }
            else
            {
                Send (res, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes (text));
            }
        }

        static NameValueCollection Fields (HttpListenerRequest req)
        {
            NameValueCollection f = HttpUtility.ParseQueryString (req.Url.Query);
            if (req.HasEntityBody)
            {
                string body;
                using (var reader = new StreamReader (req.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd ();
                }
                string type = req.ContentType ?? "";
                if (type.Length == 0 || type.StartsWith ("application/x-www-form-urlencoded"))
                {
                    f.Add (HttpUtility.ParseQueryString (body));
                }
            }
            return f;
        }

        static void Send (HttpListenerResponse res, int status, string type, byte[] bytes)
        {
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write (bytes, 0, bytes.Length);
            res.Close ();
        }

        // Google's translate answer shape; the first text differs from the word only for a known word.
        static string Translate (string word)
        {
            // Google returns a translation; this gives back the word itself, or "~" and the
            // upper-cased word when /usr/share/dict/words lists it, and every word counts as
            // unknown when that file is missing.
            string first = Dictionary.Value.Contains (word.ToLowerInvariant ()) ? "~" + word.ToUpperInvariant () : word;
            return "[[[" + JsonConvert.ToString (first) + "," + JsonConvert.ToString (word) + ",null,null,1]],null,\"en\"]";
        }

        static HashSet<string> LoadDictionary ()
        {
            var words = new HashSet<string> ();
            const string file = "/usr/share/dict/words";
            if (File.Exists (file))
            {
                foreach (string line in File.ReadLines (file))
                {
                    words.Add (line.Trim ().ToLowerInvariant ());
                }
            }
            return words;
        }

        // 16-bit mono PCM at 8 kHz: the 44-byte header and 16 silent samples.
        static byte[] SilentWav ()
        {
            const int samples = 16, rate = 8000;
            var ms = new MemoryStream ();
            var w = new BinaryWriter (ms);
            w.Write (Encoding.ASCII.GetBytes ("RIFF"));
            w.Write (36 + samples * 2);
            w.Write (Encoding.ASCII.GetBytes ("WAVEfmt "));
            w.Write (16);
            w.Write ((short)1);
            w.Write ((short)1);
            w.Write (rate);
            w.Write (rate * 2);
            w.Write ((short)2);
            w.Write ((short)16);
            w.Write (Encoding.ASCII.GetBytes ("data"));
            w.Write (samples * 2);
            w.Write (new byte[samples * 2]);
            w.Flush ();
            return ms.ToArray ();
        }
    }
}
