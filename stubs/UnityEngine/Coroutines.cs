// Part of the engine stand-in (UnityEngine): coroutines and the yield instructions the project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A running coroutine; yield it to wait until it has finished.</summary>
    public sealed partial class Coroutine
    {
        internal readonly Coroutines.Routine Routine;
        internal Coroutine(Coroutines.Routine routine) { Routine = routine; }
    }

    /// <summary>Waits the given number of (scaled) seconds.</summary>
    public sealed partial class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    /// <summary>Waits the given number of real (unscaled) seconds.</summary>
    public partial class WaitForSecondsRealtime
    {
        internal readonly float Seconds;
        public WaitForSecondsRealtime(float time) { Seconds = time; }
    }

    /// <summary>Waits until the end of the frame, after LateUpdate.</summary>
    public sealed partial class WaitForEndOfFrame
    {
    }

    /// <summary>Waits until the predicate is true (checked at once, then once a frame).</summary>
    public sealed partial class WaitUntil
    {
        internal readonly Func<bool> Predicate;
        public WaitUntil(Func<bool> predicate) { Predicate = predicate; }
    }

    /// <summary>An operation that finishes later; the ones the stand-in makes are finished at once.</summary>
    public partial class AsyncOperation
    {
        internal bool Done = true;
    }

    /// <summary>The coroutine scheduler.</summary>
    internal static partial class Coroutines
    {
        internal enum WaitKind { None, NextFrame, Seconds, Realtime, EndOfFrame, Until, Coroutine, Async }

        internal sealed partial class Routine
        {
            public MonoBehaviour Owner;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public Coroutine Handle;
            public bool Finished;
            public bool Stopped;
            public WaitKind Kind;
            public int Frame;
            public float Until;
            public Func<bool> Predicate;
            public Routine Awaited;
            public AsyncOperation Operation;
            public readonly List<Routine> Waiters = new List<Routine>();
        }

        private static readonly List<Routine> Running = new List<Routine>();

        internal static void Reset()
        {
            Running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.IsAlive || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { Owner = owner };
            r.Handle = new Coroutine(r);
            r.Stack.Push(routine);
            Running.Add(r);
            Advance(r);
            return r.Handle;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c == null) return;
            var r = c.Routine;
            if (r.Owner == owner) Kill(r);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var r in Running.Where(x => ReferenceEquals(x.Owner, owner)).ToList()) Kill(r);
        }

        private static void Kill(Routine r)
        {
            // As in the engine, a coroutine waiting on a stopped one is not resumed.
            r.Stopped = true;
            r.Finished = true;
            Running.Remove(r);
        }

        /// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
        private static void Advance(Routine r)
        {
            r.Kind = WaitKind.None;
            while (!r.Stopped)
            {
                if (r.Stack.Count == 0) { Finish(r); return; }
                var top = r.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Kill(r);
                    return;
                }
                if (r.Stopped) return;
                if (!moved) { r.Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { r.Stack.Push(nested); continue; }
                if (SetWait(r, y)) return;
            }
        }

        /// <summary>Records what the routine waits for; false when it can go on at once.</summary>
        private static bool SetWait(Routine r, object y)
        {
            r.Frame = Time.frameCountInternal;
            switch (y)
            {
                case WaitForSeconds w:
                    r.Kind = WaitKind.Seconds;
                    r.Until = Time.time + w.Seconds;
                    return true;
                case WaitForSecondsRealtime w:
                    r.Kind = WaitKind.Realtime;
                    r.Until = Time.realtimeInternal + w.Seconds;
                    return true;
                case WaitForEndOfFrame _:
                    r.Kind = WaitKind.EndOfFrame;
                    return true;
                case WaitUntil w:
                    if (Check(r, w.Predicate)) return false;
                    r.Kind = WaitKind.Until;
                    r.Predicate = w.Predicate;
                    return true;
                case Coroutine c:
                    if (c.Routine.Finished) return false;
                    r.Kind = WaitKind.Coroutine;
                    r.Awaited = c.Routine;
                    c.Routine.Waiters.Add(r);
                    return true;
                case AsyncOperation op:
                    r.Kind = WaitKind.Async;
                    r.Operation = op;
                    return true;
                // Any other yielded value, null included, only waits one frame here, and no wait
                // kind is kept for fixed-update steps. Unity instead gives some yield types their
                // own timing, such as WaitForFixedUpdate, which resumes after the physics step.
                default:
                    r.Kind = WaitKind.NextFrame;
                    return true;
            }
        }

        private static bool Check(Routine r, Func<bool> predicate)
        {
            try { return predicate(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                Kill(r);
                return true;
            }
        }

        private static void Finish(Routine r)
        {
            r.Finished = true;
            Running.Remove(r);
            foreach (var w in r.Waiters.ToList())
                if (!w.Stopped && w.Kind == WaitKind.Coroutine && w.Awaited == r)
                {
                    w.Awaited = null;
                    Advance(w);
                }
            r.Waiters.Clear();
        }

        /// <summary>Resumes, once a frame after Update, every routine whose wait is over.</summary>
        internal static void RunFramePhase()
        {
            int frame = Time.frameCountInternal;
            foreach (var r in Running.ToList())
            {
                if (r.Stopped || r.Frame >= frame) continue;
                if (!r.Owner.IsAlive) { Kill(r); continue; }
                bool ready;
                switch (r.Kind)
                {
                    case WaitKind.NextFrame: ready = true; break;
                    case WaitKind.Seconds: ready = Time.time >= r.Until; break;
                    case WaitKind.Realtime: ready = Time.realtimeInternal >= r.Until; break;
                    case WaitKind.Until: ready = Check(r, r.Predicate) && !r.Stopped; break;
                    case WaitKind.Async: ready = r.Operation.Done; break;
                    default: ready = false; break;
                }
                if (ready) Advance(r);
            }
        }

        /// <summary>Resumes the routines that wait for the end of the frame.</summary>
        internal static void RunEndOfFramePhase()
        {
            foreach (var r in Running.ToList())
            {
                if (r.Stopped || r.Kind != WaitKind.EndOfFrame) continue;
                if (!r.Owner.IsAlive) { Kill(r); continue; }
                Advance(r);
            }
        }
    }
}
