// Stand-in for the engine's Application: the data folder is UNITY_DATA_PATH, or a folder under $HOME.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get {
                string path = Environment.GetEnvironmentVariable ("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty (path))
                    path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".wordgame");
                Directory.CreateDirectory (path);
                return path;
            }
        }
    }
}
