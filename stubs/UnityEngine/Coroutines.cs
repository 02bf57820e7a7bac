// Stand-in for Unity's coroutines: yield instructions and the scheduler that resumes them at the right point of each frame.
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

    /// <summary>
    /// Unlike this plain class, Unity's WaitForSecondsRealtime derives from CustomYieldInstruction
    /// and is itself an IEnumerator, so here it waits only because the scheduler checks for this
    /// type by name.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Realtime, EndOfFrame, Fixed, Routine }

        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal float until;
        internal int frame;
        internal Coroutine waitingFor;
    }

    internal static class Scheduler
    {
        static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static void Reset() => _running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            _running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null)
                return;
            co.done = true;
            _running.Remove(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in _running.ToArray())
                if (ReferenceEquals(co.owner, owner))
                    Stop(co);
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    StandIn.ReportException(e);
                    Stop(co);
                    return;
                }
                if (co.done)
                    return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        Stop(co);
                    continue;
                }
                co.frame = Time.frameCount;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        co.wait = Coroutine.Wait.Seconds;
                        co.until = Time.time + w.seconds;
                        return;
                    case WaitForSecondsRealtime w:
                        co.wait = Coroutine.Wait.Realtime;
                        co.until = Time.unscaledTime + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        co.wait = Coroutine.Wait.Fixed;
                        return;
                    case Coroutine other:
                        if (other.done)
                            continue;
                        co.wait = Coroutine.Wait.Routine;
                        co.waitingFor = other;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        co.wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        static bool Due(Coroutine co, Coroutine.Wait phase)
        {
            if (co.wait == Coroutine.Wait.EndOfFrame || co.wait == Coroutine.Wait.Fixed)
                return co.wait == phase;
            if (phase != Coroutine.Wait.Frame || co.frame >= Time.frameCount)
                return false;
            switch (co.wait)
            {
                case Coroutine.Wait.Seconds: return Time.time >= co.until;
                case Coroutine.Wait.Realtime: return Time.unscaledTime >= co.until;
                case Coroutine.Wait.Routine: return co.waitingFor.done;
                default: return true;
            }
        }

        /// <summary>Resumes the coroutines waiting for this point of the frame (Frame covers null, seconds and other coroutines).</summary>
        internal static void Resume(Coroutine.Wait phase)
        {
            foreach (var co in _running.ToArray())
                if (!co.done && Due(co, phase))
                    Advance(co);
        }
    }
}
