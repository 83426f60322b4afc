// Stand-in for the engine's WWW: a real HTTP GET, or a form POST, started at once.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (15) };
        readonly string url;
        volatile bool done;
        string failure;
        byte[] data = new byte[0];

        public WWW (string url)
        {
            this.url = url;
            Run (() => client.GetAsync (url));
        }

        public WWW (string url, WWWForm form)
        {
            this.url = url;
            Run (() => client.PostAsync (url, new FormUrlEncodedContent (form.fields)));
        }

        async void Run (Func<Task<HttpResponseMessage>> request)
        {
            Interlocked.Increment (ref Engine.pendingRequests);
            try {
                HttpResponseMessage response = await request ();
                data = await response.Content.ReadAsByteArrayAsync ();
                if ((int)response.StatusCode >= 400)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            } catch (Exception e) {
                failure = e.Message;
            }
            done = true;
            Interlocked.Decrement (ref Engine.pendingRequests);
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return done ? failure : null; }
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString (data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public Texture2D texture
        {
            get {
                Texture2D t = new Texture2D (0, 0);
                t.LoadImage (data);
                t.name = FileName ();
                return t;
            }
        }

        /// <summary>Lets go of the response.</summary>
        public void Dispose ()
        {
            // This only empties the bytes; a request still running goes on and later fills data
            // again, while Unity's Dispose aborts the download.
            data = new byte[0];
        }

        public AudioClip GetAudioClip ()
        {
            // The clip carries only a name taken from the URL and none of the downloaded sound,
            // unlike Unity, which decodes the audio.
            return new AudioClip { name = FileName () };
        }

        string FileName ()
        {
            string path = url.Split ('?') [0];
            return path.Substring (path.LastIndexOf ('/') + 1);
        }
    }
}
