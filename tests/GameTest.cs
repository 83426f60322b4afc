// What every test stands on: a fresh servers' stand-in on free ports, a fresh data folder (a new device), the game's
// statics as at launch, and the start's scene setups run on the engine loop.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using WordGameServer;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly GameServer server;
    protected readonly string dataPath = Path.Combine (Path.GetTempPath (), "wordgame-test-" + Guid.NewGuid ().ToString ("N"));
    protected readonly string serverUrl;
    protected readonly string photonAddress;

    protected GameTest (double botAfter = 2)
    {
        for (int tries = 1; ; tries++) {
            int http = FreePort (), photon = FreePort ();
            server = new GameServer (http, photon, botAfter);
            try {
                server.Start ();
            } catch (Exception e) when (tries < 5 && (e is SocketException || e is HttpListenerException)) {
                // A chosen port was taken before the stand-in started on it (or both ports came out the same): take two others.
                server.Stop ();
                continue;
            }
            serverUrl = "http://127.0.0.1:" + http;
            photonAddress = "127.0.0.1:" + photon;
            break;
        }
        Environment.SetEnvironmentVariable ("WORDGAME_SERVER", serverUrl);
        Environment.SetEnvironmentVariable ("PHOTON_SERVER", photonAddress);
        Environment.SetEnvironmentVariable ("UNITY_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable ("FACEBOOK_USER", null);
        Engine.Reset ();
        PhotonNetwork.Reset ();
        string[] sdks = { "Facebook.Unity", "GoogleMobileAds.Api" };
        foreach (Type t in typeof(Facebook.Unity.FB).Assembly.GetTypes ().Where (t => sdks.Contains (t.Namespace)).Concat (typeof(MenuOnline).Assembly.GetTypes ()))
            ResetStatics (t);
        Settings.Apply ();
        Engine.WaitForRequests = true;
    }

    /// <summary>Static fields as at launch: cleared, then the type's initializers run again.</summary>
    static void ResetStatics (Type t)
    {
        if (t.IsGenericTypeDefinition)
            return;
        foreach (FieldInfo f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
            if (!f.IsLiteral && !f.IsInitOnly)
                f.SetValue (null, f.FieldType.IsValueType ? Activator.CreateInstance (f.FieldType) : null);
        }
        if (t.TypeInitializer == null)
            return;
        // Invoking a type initializer through reflection does nothing once it has run, so it is called from IL.
        DynamicMethod init = new DynamicMethod ("init", null, System.Type.EmptyTypes, t.Module, true);
        ILGenerator il = init.GetILGenerator ();
        il.Emit (OpCodes.Call, t.TypeInitializer);
        il.Emit (OpCodes.Ret);
        init.Invoke (null, null);
    }

    protected static int FreePort ()
    {
        TcpListener l = new TcpListener (IPAddress.Loopback, 0);
        l.Start ();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop ();
        return port;
    }

    public virtual void Dispose ()
    {
        Engine.Reset ();
        PhotonNetwork.Reset ();
        server.Stop ();
        try {
            Directory.Delete (dataPath, true);
        } catch (IOException) {
        }
    }

    // A stopping listener answers the requests it holds with an empty 200, so none may be in flight.
    protected void StopServer ()
    {
        Engine.WaitRequests ();
        server.Stop ();
    }

    /// <summary>The path of a players list's row of that player, once its invite button shows (the row hides it at Start).</summary>
    protected string RowWithInvite (string list, string name, float seconds)
    {
        Transform holder = Find (list + "/holder").transform;
        int i = Enumerable.Range (0, holder.childCount).First (k => TextOf (list + "/holder/#" + k + "/Name") == name);
        RunUntil (() => Shows (list + "/holder/#" + i + "/button"), seconds, name + "'s invite button");
        return list + "/holder/#" + i;
    }

    protected void Open (string scene)
    {
        Scenes.Open (scene);
        Run (0.1f);
    }

    protected void Run (float seconds)
    {
        Engine.Run (seconds);
    }

    /// <summary>Runs frames until the condition holds, failing after the given game time.</summary>
    protected void RunUntil (Func<bool> condition, float seconds = 30, string what = null)
    {
        float end = UnityEngine.Time.time + seconds;
        while (!condition ()) {
            Assert.True (UnityEngine.Time.time < end, "timed out waiting for " + (what ?? "the condition") + "\n" + Host.Show (null));
            Engine.Frame (1 / 30f);
        }
    }

    /// <summary>Opens Home on this device as a new player and signs up as a guest; returns once the friends tab shows.</summary>
    protected void SignUp (string name)
    {
        Open ("Home");
        RunUntil (() => Shows ("Home/loginPanel") && TextOf ("Home/loginPanel/country") != string.Empty, 30, "the login panel");
        Type ("Home/loginPanel/inputName", name);
        Tap ("Home/loginPanel/OnLoginPanelOK");
        RunUntil (() => ClientUser.user.UserId > 0 && Shows ("Home/FriendListFB"), 30, "the login");
    }

    /// <summary>A call to the servers' stand-in as another device would make it.</summary>
    protected string Post (string name, string device, string fields = "", string fbid = "")
    {
        using (var client = new HttpClient ()) {
            var form = new StringContent ("id=" + device + "&fbid=" + fbid + "&" + fields, Encoding.UTF8, "application/x-www-form-urlencoded");
            return client.PostAsync (serverUrl + "/services/WordGame/" + name, form).Result.Content.ReadAsStringAsync ().Result;
        }
    }

    /// <summary>The calls of that name the servers' stand-in has received, as "Name?field=value&amp;...".</summary>
    protected string[] CallsTo (string name)
    {
        lock (server.Calls)
            return server.Calls.Where (c => c.StartsWith (name + "?")).ToArray ();
    }

    protected static GameObject Find (string path)
    {
        return Host.Find (path);
    }

    protected static bool Shows (string path)
    {
        try {
            return Find (path).activeInHierarchy;
        } catch (ArgumentException) {
            return false;
        }
    }

    protected static string TextOf (string path)
    {
        return Find (path).GetComponentInChildren<Text> ().text;
    }

    protected static void Tap (string path)
    {
        Assert.Equal ("ok", Host.Tap (Find (path)));
    }

    protected static void Type (string path, string text)
    {
        Find (path).GetComponent<InputField> ().text = text;
    }

    protected static string Toast ()
    {
        return global::Toast.instance.panel.activeSelf ? global::Toast.instance.messageText.text : null;
    }
}
