// Stand-in for Photon's ExitGames.Client.Photon.Hashtable: a dictionary whose indexer gives null for a missing key.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this [object key]
        {
            get
            {
                object value;
                return TryGetValue (key, out value) ? value : null;
            }
            set { base [key] = value; }
        }

        /// <summary>Takes the changes in, as Photon merges property updates: a null value removes its key.</summary>
        internal void Merge (Hashtable changes)
        {
            if (changes == null)
                return;
            foreach (KeyValuePair<object, object> e in changes.ToList ())
            {
                if (e.Value == null)
                    Remove (e.Key);
                else
                    base [e.Key] = e.Value;
            }
        }
    }
}
