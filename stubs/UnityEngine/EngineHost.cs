// Stand-in for the Unity engine: the player loop (Start, Update, coroutines, end-of-frame destroys),
// activation messages (Awake, OnEnable, OnDisable, OnDestroy) and the hooks the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives an imitation player loop: Frame advances Time and Input, sends Start once to each
    /// awoken, active and enabled behaviour, then Update, then resumes each coroutine whose wait is
    /// over, then destroys everything queued in s_pendingDestroy. GameObject and Behaviour changes
    /// call RefreshActive and RefreshBehaviour, which send Awake once and send OnEnable or
    /// OnDisable only when the notified state flips. Messages are looked up by reflection in
    /// FindMessage, cached per type, name and argument type. A coroutine is stepped once when it
    /// starts, and after that at most once per frame.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> s_messages = new Dictionary<(Type, string, Type), MethodInfo>();

        // Root GameObjects not destroyed, in creation order.
        public static List<GameObject> Roots
        {
            get
            {
                var roots = new List<GameObject>();
                foreach (GameObject go in s_objects)
                {
                    if (go.transform.m_parent == null && !go.m_destroyed)
                        roots.Add(go);
                }
                return roots;
            }
        }

        public static bool QuitRequested { get; internal set; }

        public static void PressKey(KeyCode key)
        {
            Input.s_pending.Add(key);
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.IsAlive && b.m_gameObject.activeInHierarchy)
                    SendMessageTo(b, "OnApplicationPause", paused);
            }
        }

        // One frame (time advances by 1/30 s): Start, Update, coroutines, destroys; keys of this frame cleared.
        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();

            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (!b.m_started && b.m_awoken && b.isActiveAndEnabled)
                {
                    b.m_started = true;
                    SendMessageTo(b, "Start", null);
                }
            }

            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.m_started && b.isActiveAndEnabled)
                    SendMessageTo(b, "Update", null);
            }

            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && c.m_stepFrame != Time.frameCount && ReadyToResume(c))
                    Step(c);
            }
            s_coroutines.RemoveAll(c => c.m_done);

            ApplyDestroys();
            Input.EndFrame();
        }

        // ---- activation ----

        // Awake / OnEnable / OnDisable for the object and its children after its activeInHierarchy may have changed.
        internal static void RefreshActive(GameObject go)
        {
            if (go.m_destroyed)
                return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || !b.IsAlive)
                    continue;
                if (active && !b.m_awoken)
                {
                    b.m_awoken = true;
                    SendMessageTo(b, "Awake", null);
                }
                RefreshBehaviour(b);
            }
            if (!active)
                StopRoutinesOf(go);
            foreach (Transform child in go.transform.m_children.ToArray())
                RefreshActive(child.m_gameObject);
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (!b.m_awoken || !b.IsAlive)
                return;
            bool on = b.isActiveAndEnabled;
            if (on == b.m_enabledNotified)
                return;
            b.m_enabledNotified = on;
            SendMessageTo(b, on ? "OnEnable" : "OnDisable", null);
        }

        // ---- destroy ----

        private static void ApplyDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object[] list = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    if (o.m_destroyed)
                        continue;
                    if (o is GameObject)
                        DestroyGameObject((GameObject)o);
                    else if (o is Component)
                        DestroyComponent((Component)o);
                    else
                        o.m_destroyed = true;
                }
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.transform.m_parent != null)
                go.transform.m_parent.m_children.Remove(go.transform);
            go.transform.m_parent = null;
            DestroyTree(go);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is Transform))
                    DestroyComponent(c);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                DestroyTree(child.m_gameObject);
            go.transform.m_destroyed = true;
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_destroyed)
                return;
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                if (b.m_enabledNotified)
                {
                    b.m_enabledNotified = false;
                    SendMessageTo(b, "OnDisable", null);
                }
                if (b.m_awoken)
                    SendMessageTo(b, "OnDestroy", null);
                StopRoutines(b as MonoBehaviour);
                s_behaviours.Remove(b);
            }
            c.m_destroyed = true;
            c.m_gameObject.m_components.Remove(c);
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine();
            c.m_owner = owner;
            c.m_routine = routine;
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            if (owner == null)
                return;
            foreach (Coroutine c in s_coroutines)
            {
                if (c.m_owner == owner)
                    c.m_done = true;
            }
        }

        private static void StopRoutinesOf(GameObject go)
        {
            foreach (Coroutine c in s_coroutines)
            {
                if ((object)c.m_owner.m_gameObject == go)
                    c.m_done = true;
            }
        }

        private static bool ReadyToResume(Coroutine c)
        {
            object w = c.m_wait;
            if (w == null)
                return true;
            if (w is Coroutine)
                return ((Coroutine)w).m_done;
            if (w is WaitForSeconds)
                return Time.time >= c.m_resumeTime;
            if (w is CustomYieldInstruction)
                return !((CustomYieldInstruction)w).keepWaiting;
            return true;
        }

        // Runs the routine up to its next yield and records what it waits for.
        private static void Step(Coroutine c)
        {
            c.m_stepFrame = Time.frameCount;
            object current;
            try
            {
                if (!c.m_routine.MoveNext())
                {
                    c.m_done = true;
                    return;
                }
                current = c.m_routine.Current;
            }
            catch (Exception e)
            {
                c.m_done = true;
                ReportException(e);
                return;
            }

            if (current is WaitForSeconds)
            {
                c.m_resumeTime = Time.time + ((WaitForSeconds)current).m_seconds - 0.0001f;
            }
            else if (current is IEnumerator && !(current is CustomYieldInstruction))
            {
                // A nested routine runs as a child, started at once; the parent waits for it.
                current = StartRoutine(c.m_owner, (IEnumerator)current);
            }
            c.m_wait = current;
        }

        // ---- messages ----

        internal static MethodInfo FindMessage(Type type, string name, object arg)
        {
            var key = (type, name, arg == null ? null : arg.GetType());
            MethodInfo found;
            if (s_messages.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))))
                    {
                        if (found == null || ps.Length == 1)
                            found = m;
                    }
                }
            }
            s_messages[key] = found;
            return found;
        }

        internal static void SendMessageTo(Component c, string name, object arg)
        {
            MethodInfo m = FindMessage(c.GetType(), name, arg);
            if (m != null)
                Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
        }

        // Invokes a script method; an IEnumerator result (e.g. IEnumerator Start) runs as a coroutine.
        // An exception is reported as LogType.Exception and the frame goes on.
        internal static void Call(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = c as MonoBehaviour;
                if (routine != null && mb != null && mb.IsAlive && mb.gameObject.activeInHierarchy)
                    StartRoutine(mb, routine);
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        internal static void ReportException(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
