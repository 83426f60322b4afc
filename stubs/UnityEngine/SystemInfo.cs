// Stand-in for the engine's SystemInfo: the device id is generated once and kept in the data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get {
                string file = Path.Combine (Application.persistentDataPath, "device_id");
                if (!File.Exists (file))
                    File.WriteAllText (file, Guid.NewGuid ().ToString ("N"));
                return File.ReadAllText (file).Trim ();
            }
        }
    }
}
