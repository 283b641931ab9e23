// Stand-in for the Unity engine (coroutines: YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation, Coroutine) and the scheduler that resumes
// them and runs Invoke calls in the player loop. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Waits (one frame at a time) while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>An operation in progress; a coroutine yielding it resumes once isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
        /// <summary>
        /// Progress here is 0 until the operation is done and 1 after, with nothing in between; in
        /// Unity it can also report values in between while the operation runs.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    internal static class Coroutines
    {
        internal enum Phase { Fixed, Update, EndOfFrame }
        internal sealed class Invocation { internal MonoBehaviour owner; internal string method; internal float at; }

        const float Eps = 1e-4f;   // game time adds 0.02 a frame in floats: 0.1 s must be 5 frames
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();

        /// <summary>Runs the routine now up to its first yield, as Unity does.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            c.stack.Push(routine);
            all.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; break; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; break; }
                if (c.done) break;
                if (!more) { c.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                return;
            }
            all.Remove(c);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
            }
            if (phase != Phase.Update || c.frame >= Time.frameCount) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until - Eps;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Run(Phase phase)
        {
            foreach (var c in all.ToArray())
                if (!c.done && Ready(c, phase)) Step(c);
            if (phase == Phase.Update)
                foreach (var i in invokes.ToArray())
                    if (Time.time >= i.at - Eps && invokes.Remove(i) && !i.owner.destroyed) Msg.Send(i.owner, i.method);
        }

        internal static void Stop(Predicate<Coroutine> which)
        {
            foreach (var c in all.ToArray())
                if (which(c)) { c.done = true; all.Remove(c); }
        }
    }
}
