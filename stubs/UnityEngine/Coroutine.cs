// Stand-in for the engine's Coroutine: a stack of iterators stepped by the engine loop while its owner is active.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
        internal object wait;
        internal int waitFrame;
        internal float resumeAt;
        internal int yields;
        internal bool done;

        internal Coroutine (MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push (routine);
        }

        internal void Stop ()
        {
            done = true;
        }

        internal bool Ready (bool endOfFrame)
        {
            if (done)
                return false;
            if (wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (wait is WaitForSeconds)
                return Time.time >= resumeAt && Time.frameCount > waitFrame;
            if (wait is CustomYieldInstruction)
                return !((CustomYieldInstruction)wait).keepWaiting;
            if (wait is Coroutine)
                return ((Coroutine)wait).done;
            // Any other yielded value, WaitForFixedUpdate or an AsyncOperation among them, resumes
            // on the next frame here, where Unity waits for the physics step or for the operation
            // to finish.
            return Time.frameCount > waitFrame;
        }

        internal void Step ()
        {
            while (!done) {
                IEnumerator top = stack.Peek ();
                bool moved;
                try {
                    moved = top.MoveNext ();
                } catch (Exception e) {
                    Engine.Report (e);
                    done = true;
                    return;
                }
                if (!moved) {
                    stack.Pop ();
                    done = stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator) {
                    stack.Push ((IEnumerator)top.Current);
                    continue;
                }
                wait = top.Current;
                waitFrame = Time.frameCount;
                yields++;
                if (wait is WaitForSeconds)
                    resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
                return;
            }
        }
    }
}
