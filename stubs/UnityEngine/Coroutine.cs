// Part of the stand-in for the Unity engine: coroutines (Coroutine, YieldInstruction, WaitForSeconds).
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

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int lastFrame;
        internal Func<bool> resumeWhen; // null: the next frame
        internal Coroutine() { }
    }

    // Runs the coroutines: each one resumes at most once a frame, after Update.
    internal static class Scheduler
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Engine.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (!Engine.IsActive(owner))
            {
                Engine.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            Advance(c);
            if (!c.done) running.Add(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); more = false; }
            if (!more) { c.done = true; return; }
            c.resumeWhen = Condition(c, c.routine.Current);
        }

        static Func<bool> Condition(Coroutine c, object yielded)
        {
            switch (yielded)
            {
                case WaitForSeconds w:
                    double until = Time.timeExact + w.seconds;
                    return () => Time.timeExact >= until - 1e-5;
                case WWW www:
                    return () => www.isDone;
                case Coroutine other:
                    return () => other.done;
                case IEnumerator nested:
                    Coroutine sub = Start(c.owner, nested);
                    return sub == null ? null : () => sub.done;
                default:
                    // Any other yielded value resumes the next frame. Unity instead resumes a
                    // WaitForEndOfFrame at the end of the same frame.
                    return null;
            }
        }

        // Repeats while something moved on, so that a coroutine waiting for one that ended this
        // frame resumes in the same frame, as in Unity.
        internal static void RunFrame()
        {
            bool progressed = true;
            while (progressed)
            {
                progressed = false;
                foreach (Coroutine c in running.ToArray())
                {
                    if (c.done) continue;
                    if (!Engine.IsActive(c.owner)) { c.done = true; continue; }
                    if (c.lastFrame == Time.frameCount) continue;
                    if (c.resumeWhen != null && !c.resumeWhen()) continue;
                    Advance(c);
                    progressed = true;
                }
            }
            running.RemoveAll(c => c.done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
                if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        // Stops the coroutines whose behaviour is no longer active in the scene.
        internal static void StopInactive()
        {
            foreach (Coroutine c in running)
                if (!c.done && !Engine.IsActive(c.owner)) c.done = true;
        }
    }
}
