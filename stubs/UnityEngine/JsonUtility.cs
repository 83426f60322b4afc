// Stand-in for the engine's JsonUtility, handed on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T> (string json)
        {
            return JsonConvert.DeserializeObject<T> (json);
        }

        public static string ToJson (object obj)
        {
            return JsonConvert.SerializeObject (obj);
        }
    }
}
