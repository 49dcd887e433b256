// Stands in for UnityEngine.MonoBehaviour and coroutines (Coroutine, WaitForSeconds, WaitForFixedUpdate); the host runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        internal void WakeUp()
        {
            if (awoken)
                return;
            awoken = true;
            Host.Call(this, "Awake");
        }

        /// <summary>Runs the routine to its first yield at once; the host resumes it on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(this, routine, methodName);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                // Unity logs this error and returns null. Here the caller gets a Coroutine that is
                // already stopped, so checking the result for null does not catch the inactive
                // case.
                c.Stop();
                return c;
            }
            Host.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Host.coroutines.ToArray())
                if (ReferenceEquals(c.owner, this) && c.methodName == methodName)
                    c.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.coroutines.ToArray())
                if (ReferenceEquals(c.owner, this) && ReferenceEquals(c.routine, routine))
                    c.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines.ToArray())
                if (ReferenceEquals(c.owner, this))
                    c.Stop();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A running routine: what it waits for and whether it has ended.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        object waitFor;
        double resumeAt;
        long yieldTick;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        internal void Stop()
        {
            done = true;
        }

        /// <summary>True when what it waits for is over, in this phase of the frame.</summary>
        internal bool Ready(bool fixedPhase)
        {
            if (Host.tick <= yieldTick)
                return false;
            if (waitFor is WaitForFixedUpdate)
                return fixedPhase;
            if (fixedPhase)
                return false;
            if (waitFor is WaitForSeconds)
                return Host.clock >= resumeAt - 1e-6;
            WWW www = waitFor as WWW;
            if (www != null)
                return www.isDone;
            Coroutine child = waitFor as Coroutine;
            if (child != null)
                return child.done;
            return true;
        }

        /// <summary>Runs the routine to its next yield; an exception ends it and is reported like Unity does.</summary>
        internal void Advance()
        {
            if (done)
                return;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception ex)
            {
                Host.Report(ex);
                more = false;
            }
            if (!more)
            {
                done = true;
                return;
            }
            waitFor = routine.Current;
            yieldTick = Host.tick;
            WaitForSeconds wait = waitFor as WaitForSeconds;
            if (wait != null)
                resumeAt = Host.clock + wait.seconds;
            IEnumerator nested = waitFor as IEnumerator;
            if (nested != null && !done)
                waitFor = owner.StartCoroutine(nested);
        }
    }
}
