// Stand-in for the Facebook SDK's results.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Every field here is set directly, whereas the SDK builds its results from the raw response.
    /// </summary>
    class Result : IGraphResult
    {
        public string Error { get; set; }

        public bool Cancelled { get; set; }

        public IDictionary<string, object> ResultDictionary { get; set; }

        public Texture2D Texture { get; set; }
    }
}
