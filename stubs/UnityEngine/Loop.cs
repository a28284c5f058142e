// Stand-in for Unity's player loop (engine stand-in, not the real engine): messages, coroutines, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Loop
    {
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> messages = new();
        static readonly List<MonoBehaviour> live = new();
        static readonly List<Coroutine> coroutines = new();
        static readonly List<(Object obj, float time)> doomed = new();

        internal static void Protect(Action action, Object context, string what)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException { InnerException: not null } t)
                {
                    e = t.InnerException;
                }
                Debug.LogError("Exception in " + (context == null ? "" : context.GetType().Name + ".") + what + ": " + e);
            }
        }

        static MethodInfo Message(Type type, string name) => messages.GetOrAdd((type, name), key =>
        {
            for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(key.Item2, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        });

        internal static void Send(MonoBehaviour b, string name)
        {
            var m = Message(b.GetType(), name);
            if (m != null)
            {
                Protect(() =>
                {
                    // Any message that returns an IEnumerator runs as a coroutine here, Update and
                    // Awake included; Unity does not run those messages as coroutines.
                    if (m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }, b, name);
            }
        }

        // Brings the behaviours under go in line with their state: Awake once live and active, OnEnable / OnDisable as the flags say.
        internal static void Sync(GameObject go, bool deep = true)
        {
            foreach (var g in deep ? SceneManagement.SceneManager.Walk(go).ToList() : new List<GameObject> { go })
            {
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.destroyed || b.owner != g)
                    {
                        continue;
                    }
                    bool run = g.IsLive && g.activeInHierarchy;
                    if (run && !b.awoken)
                    {
                        b.awoken = true;
                        live.Add(b);
                        Send(b, "Awake");
                    }
                    bool on = b.awoken && !b.destroyed && g.IsLive && g.activeInHierarchy && b.enabled;
                    if (on != b.onEnabled)
                    {
                        b.onEnabled = on;
                        Send(b, on ? "OnEnable" : "OnDisable");
                    }
                    if (!(g.IsLive && g.activeInHierarchy))
                    {
                        StopCoroutines(b);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            lock (doomed)
            {
                doomed.Add((obj, time));
            }
        }

        /// <summary>
        /// A Transform passed on its own matches no branch below, so destroying it does nothing and
        /// logs nothing here, while Unity refuses it with a logged error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed || obj is GameObject { dying: true })
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = SceneManagement.SceneManager.Walk(go).ToList();
                all.ForEach(g => g.dying = true);
                Sync(go);
                foreach (var b in all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                {
                    Finish(b);
                }
                go.transform.Detach();
                foreach (var g in all)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                if (c is MonoBehaviour b)
                {
                    Finish(b);
                }
                c.owner?.components.Remove(c);
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
        }

        static void Finish(MonoBehaviour b)
        {
            if (b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
            StopCoroutines(b);
            if (b.awoken)
            {
                Send(b, "OnDestroy");
            }
        }

        internal static void EndOfFrame()
        {
            // End-of-frame coroutines resume before due Destroy calls take effect here; in Unity,
            // destruction lands after the Update loop and before rendering, so ahead of them.
            Resume(c => c.wait is WaitForEndOfFrame);
            List<(Object obj, float time)> now;
            lock (doomed)
            {
                now = doomed.Where(d => d.time <= Time.time).ToList();
                doomed.RemoveAll(d => d.time <= Time.time);
            }
            foreach (var (obj, _) in now)
            {
                DestroyNow(obj);
            }
            live.RemoveAll(b => b.IsGone);
        }

        internal static void StartAndUpdate()
        {
            var all = live.ToArray();
            foreach (var b in all)
            {
                if (!b.started && !b.IsGone && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (var b in all)
            {
                if (b.started && !b.IsGone && b.isActiveAndEnabled)
                {
                    Send(b, "Update");
                }
            }
        }

        internal static void Quit()
        {
            foreach (var b in live.ToArray())
            {
                if (!b.IsGone)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
        }

        internal static void LateUpdate()
        {
            foreach (var b in live.ToArray())
            {
                if (b.started && !b.IsGone && b.isActiveAndEnabled)
                {
                    Send(b, "LateUpdate");
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.IsGone || !owner.owner.IsLive || !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void StopCoroutines(MonoBehaviour b)
        {
            foreach (var c in coroutines.Where(c => c.owner == b).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        // Runs a coroutine until its next wait.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more = false;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
                    c.stack.Clear();
                }
                if (!more)
                {
                    if (c.stack.Count > 0)
                    {
                        c.stack.Pop();
                    }
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        coroutines.Remove(c);
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = top.Current;
                c.since = Time.frameCount;
                c.until = top.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
        }

        internal static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done && ready(c))
                {
                    c.wait = null;
                    Step(c);
                }
            }
        }

        internal static void Coroutines() => Resume(c => c.wait switch
        {
            WaitForEndOfFrame => false,
            WaitForSeconds => Time.time >= c.until,
            AsyncOperation op => op.isDone,
            Coroutine other => other.done,
            _ => c.since < Time.frameCount,
        });

        internal static void Reset()
        {
            coroutines.Clear();
            doomed.Clear();
        }
    }
}
