// Stand-in for the engine's MonoBehaviour: coroutines and delayed calls run by the engine loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine (IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) {
                Debug.LogError ("Coroutine couldn't be started because " + name + " is inactive");
                return null;
            }
            Coroutine c = new Coroutine (this, routine);
            Engine.coroutines.Add (c);
            c.Step ();
            return c;
        }

        public void StopCoroutine (IEnumerator routine)
        {
            Engine.coroutines.ForEach (c => {
                if (c.routine == routine)
                    c.Stop ();
            });
        }

        public void StopCoroutine (Coroutine routine)
        {
            if (routine != null)
                routine.Stop ();
        }

        public void StopAllCoroutines ()
        {
            Engine.StopCoroutines (this);
        }

        public void Invoke (string methodName, float time)
        {
            Engine.invokes.Add (new Engine.Invocation { owner = this, method = methodName, at = Time.time + time });
        }
    }
}
