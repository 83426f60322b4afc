// The start's settings: WORDGAME_SERVER points the game's web service URLs at the servers' stand-in, which the start
// launches when nothing answers there.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

public static class Settings
{
    public static string Server
    {
        get { return (Environment.GetEnvironmentVariable ("WORDGAME_SERVER") ?? "http://127.0.0.1:5080").TrimEnd ('/'); }
    }

    public static string Photon
    {
        get { return Environment.GetEnvironmentVariable ("PHOTON_SERVER") ?? "127.0.0.1:5055"; }
    }

    /// <summary>Points ClientUser's five URLs at the server.</summary>
    public static void Apply ()
    {
        ClientUser.masterServiceUrl = ClientUser.serviceUrl = Server + "/services/WordGame";
        ClientUser.contentUrl = Server + "/services/Content/";
        ClientUser.serviceIp2Location = Server + "/ip2location";
        ClientUser.translateUrl = Server + "/translate?client=gtx&sl=en&tl=vi&dt=t&q={WORD}";
    }

    static bool Answers ()
    {
        try {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds (2) })
                return client.GetAsync (ClientUser.masterServiceUrl + "/GetService").Result.IsSuccessStatusCode;
        } catch (Exception) {
            return false;
        }
    }

    /// <summary>Starts the servers' stand-in in its own process (it outlives this one) when none answers.</summary>
    public static void EnsureServer ()
    {
        if (Answers ())
            return;
        string server = Path.Combine (AppContext.BaseDirectory, "Server.dll");
        string log = Path.Combine (Path.GetTempPath (), "wordgame-server.log");
        string command = "dotnet '" + server + "' --http " + new Uri (Server).Port + " --photon " + Photon.Substring (Photon.LastIndexOf (':') + 1);
        Process.Start ("/bin/sh", new[] { "-c", "nohup " + command + " > '" + log + "' 2>&1 &" }).WaitForExit ();
        for (int i = 0; i < 100 && !Answers (); i++)
            Thread.Sleep (100);
    }
}
