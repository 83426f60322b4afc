// Stand-in for the engine's Resources: the JSON files of a folder under Resources/ beside the program, one asset a file.
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        public static T[] LoadAll<T> (string path) where T : Object
        {
            string dir = Path.Combine (System.AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists (dir))
                return new T[0];
            return Directory.GetFiles (dir, "*.json").OrderBy (f => f).Select (f => {
                T asset = JsonConvert.DeserializeObject<T> (File.ReadAllText (f));
                asset.name = Path.GetFileNameWithoutExtension (f);
                return asset;
            }).ToArray ();
        }
    }
}
