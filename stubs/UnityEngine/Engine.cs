// Stand-in for the Unity 4 player loop: the live objects, Awake/Start/FixedUpdate/Update found by
// name, coroutines, end-of-frame destruction and scene loading. Driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static bool building;
        internal static string levelToLoad;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object waitingFor;
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            return messages[(type, name)] = found;
        }

        static void Send(Component c, string name)
        {
            MethodInfo m = Message(c.GetType(), name);
            if (m == null) return;
            // An exception from a message stops the whole frame here; Unity logs it and goes on
            // with the other scripts.
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        internal static void Wake(Component c)
        {
            if (c.awoken || !(c is MonoBehaviour)) return;
            c.awoken = true;
            // Only Awake is sent; Unity also calls OnEnable right after it.
            Send(c, "Awake");
        }

        internal static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) if (!c.destroyed) Wake(c);
            foreach (Transform child in go.transform) WakeTree(child.gameObject);
        }

        static bool Live(MonoBehaviour b)
        {
            return b && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Frame()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour b && Live(b)) behaviours.Add(b);
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
            // Each behaviour gets exactly one FixedUpdate per frame; Unity runs FixedUpdate on a
            // fixed time step, so zero or several times in a frame.
            foreach (MonoBehaviour b in behaviours) if (Live(b)) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in behaviours) if (Live(b)) Send(b, "Update");
            foreach (Routine r in routines.ToArray())
            {
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                // Any yielded value other than an unfinished WWW resumes the routine next frame,
                // so a yielded WaitForSeconds waits one frame here, unlike Unity.
                if (r.waitingFor is WWW www && !www.isDone) continue;
                Step(r);
            }
            EndOfFrame();
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
        }

        static void Step(Routine r)
        {
            if (r.body.MoveNext()) r.waitingFor = r.body.Current;
            else routines.Remove(r);
        }

        internal static bool Waiting
        {
            get { return routines.Exists(r => r.waitingFor is WWW); }
        }

        static void EndOfFrame()
        {
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            if (levelToLoad != null)
            {
                string name = levelToLoad;
                levelToLoad = null;
                Load(name);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                go.transform.parent = null;
                go.MarkDestroyed();
            }
            else
            {
                Component c = (Component)o;
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        internal static void Load(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.kept) DestroyNow(go);
            Time.timeSinceLevelLoad = 0;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) WakeTree(go);
        }
    }
}
