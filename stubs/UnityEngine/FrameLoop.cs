// Part of the stand-in of the Unity engine (the frame loop, coroutines, time), not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the stand-in: the start and the tests drive frames with Step(), clear
    /// everything with Reset(), and find objects through Roots/Find.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<Exception> s_Errors = new List<Exception>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_InFrame;
        internal static int s_Suspend;

        /// <summary>Seconds one Step() advances Time.time by (default 1/30).</summary>
        public static float DeltaTime { get; set; } = 1f / 30f;

        /// <summary>Frames stepped since the last Reset().</summary>
        public static int FrameCount { get; private set; }

        /// <summary>Set by Application.Quit(); the start's loop ends when it is true.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Live root objects of the scene (and those kept by DontDestroyOnLoad), in order.</summary>
        public static IReadOnlyList<GameObject> Roots => s_Roots;

        /// <summary>Exceptions thrown by scripts' magic methods and coroutines (also printed, as Unity logs them).</summary>
        public static IReadOnlyList<Exception> Errors => s_Errors;

        /// <summary>Components of an object, Transform first.</summary>
        public static IReadOnlyList<Component> ComponentsOf(GameObject go) => go.m_Components.FindAll(c => !c.m_Destroyed);

        /// <summary>The path of an object from its root, names joined by '/'.</summary>
        public static string PathOf(GameObject go)
        {
            var sb = new StringBuilder(go.name);
            for (Transform t = go.transform.parent; t != null; t = t.parent) sb.Insert(0, t.gameObject.name + "/");
            return sb.ToString();
        }

        /// <summary>
        /// An object by name, or by a path a/b/c (matched against the end of its full path), over all
        /// roots; an active object is preferred over an inactive one. Null if there is none. NAME#N
        /// is the N-th active object of that name (rows of a list share their name); a part * is any name.
        /// </summary>
        public static GameObject Find(string nameOrPath)
        {
            int mark = nameOrPath.LastIndexOf('#');
            int n = 0;
            bool numbered = mark > 0 && int.TryParse(nameOrPath.Substring(mark + 1), out n);
            int skip = numbered ? n - 1 : 0;
            string[] parts = (numbered ? nameOrPath.Substring(0, mark) : nameOrPath).Trim('/').Split('/');
            GameObject inactive = null;
            foreach (GameObject root in s_Roots.ToArray())
            {
                GameObject hit = FindIn(root.transform, parts, ref inactive, ref skip);
                if (hit != null) return hit;
            }
            return inactive;
        }

        static GameObject FindIn(Transform t, string[] parts, ref GameObject inactive, ref int skip)
        {
            if (t.m_Destroyed) return null;
            if (Matches(t, parts))
            {
                if (t.gameObject.activeInHierarchy && skip-- == 0) return t.gameObject;
                if (inactive == null && !t.gameObject.activeInHierarchy) inactive = t.gameObject;
            }
            foreach (Transform c in t.m_Children.ToArray())
            {
                GameObject hit = FindIn(c, parts, ref inactive, ref skip);
                if (hit != null) return hit;
            }
            return null;
        }

        static bool Matches(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || parts[i] != "*" && t.gameObject.name != parts[i]) return false;
                t = t.parent;
            }
            return true;
        }

        /// <summary>Runs one frame: a pending scene load, Start, Update, coroutines, LateUpdate, then destroys.</summary>
        public static void Step()
        {
            s_InFrame = true;
            try
            {
                FrameCount++;
                // Time moves by the fixed Engine.DeltaTime on every Step, so Time.deltaTime and
                // Time.time here never reflect how long a frame really took, unlike Unity, which
                // measures them from real frame durations.
                Time.deltaTime = DeltaTime;
                Time.time += DeltaTime;
                SceneManager.ProcessPending();

                foreach (Behaviour b in AllBehaviours())
                {
                    if (b.m_Destroyed || b.m_Started || !b.m_OnEnableCalled) continue;
                    b.m_Started = true;
                    Call(b, "Start");
                }
                foreach (Behaviour b in AllBehaviours())
                    if (!b.m_Destroyed && b.m_Started && b.m_OnEnableCalled) Call(b, "Update");
                RunCoroutines();
                foreach (Behaviour b in AllBehaviours())
                    if (!b.m_Destroyed && b.m_Started && b.m_OnEnableCalled) Call(b, "LateUpdate");
            }
            finally
            {
                s_InFrame = false;
                FlushDestroys();
            }
        }

        /// <summary>Forgets every object, coroutine, scene, builder, input and time (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject root in s_Roots.ToArray()) DestroyNow(root);
            s_Roots.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Errors.Clear();
            s_InFrame = false;
            s_Suspend = 0;
            FrameCount = 0;
            QuitRequested = false;
            Time.time = 0;
            Time.deltaTime = 0;
            SceneManager.ResetAll();
            Input.ResetAll();
            PlayerPrefs.Forget();
            AssetBundle.ForgetAll();
        }

        internal static void AddRoot(GameObject go)
        {
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);

        internal static int RootIndex(GameObject go) => s_Roots.IndexOf(go);

        static List<Behaviour> AllBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject root in s_Roots.ToArray()) Collect(root.transform, list);
            return list;
        }

        static void Collect(Transform t, List<Behaviour> list)
        {
            foreach (Component c in t.m_GameObject.m_Components)
                if (c is Behaviour b && !b.m_Destroyed) list.Add(b);
            foreach (Transform child in t.m_Children) Collect(child, list);
        }

        // ---- lifecycle ----

        /// <summary>Brings Awake/OnEnable/OnDisable of an object and its children up to date with their active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (s_Suspend > 0 || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b) RefreshBehaviour(b);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Refresh(child.m_GameObject);
        }

        internal static void RefreshComponent(Behaviour b)
        {
            if (s_Suspend > 0) return;
            RefreshBehaviour(b);
        }

        internal static void RefreshAll()
        {
            foreach (GameObject root in s_Roots.ToArray()) Refresh(root);
        }

        static void RefreshBehaviour(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null) return;
            bool active = b.m_GameObject.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
                if (b.m_Destroyed) return;
                active = b.m_GameObject.activeInHierarchy;
            }
            bool want = active && b.m_Enabled;
            if (want && !b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = true;
                Call(b, "OnEnable");
            }
            else if (!want && b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Call(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour mb) StopAll(mb);
        }

        static MethodInfo FindMagic(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            s_Methods[(type, name)] = m;
            return m;
        }

        static void Call(Behaviour b, string name)
        {
            MethodInfo m = FindMagic(b.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, null);
                // Any magic method here that returns an IEnumerator, Awake and Update included, is
                // run as a coroutine; Unity accepts this only for some of them, such as Start, and
                // reports an error for Awake or Update.
                if (r is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            s_Errors.Add(e);
            Debug.LogException(e);
        }

        /// <summary>
        /// Runs the user's input as Unity's event system does, inside a frame: what it destroys goes at the end.
        /// </summary>
        internal static void InFrame(Action input)
        {
            bool was = s_InFrame;
            s_InFrame = true;
            try { input(); }
            finally
            {
                s_InFrame = was;
                if (!was) FlushDestroys();
            }
        }

        // ---- destroy ----

        internal static void RequestDestroy(Object obj)
        {
            // Outside Step and InFrame, and while nothing is suspended, an object is destroyed at
            // once here, whereas Unity always delays Object.Destroy until after the current Update
            // loop.
            if (s_InFrame || s_Suspend > 0)
            {
                if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
            }
            else DestroyNow(obj);
        }

        static void FlushDestroys()
        {
            if (s_Suspend > 0) return;
            while (s_PendingDestroy.Count > 0)
            {
                Object o = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsDead(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go, true);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is Behaviour b) TearDown(b);
                    c.m_Destroyed = true;
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go, bool detach)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b && b.m_OnEnableCalled)
                {
                    b.m_OnEnableCalled = false;
                    Call(b, "OnDisable");
                }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject, false);
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b) TearDown(b);
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            if (detach)
            {
                Transform p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform);
                else s_Roots.Remove(go);
            }
        }

        static void TearDown(Behaviour b)
        {
            if (b.m_Destroyed) return;
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Call(b, "OnDisable");
            }
            if (b is MonoBehaviour mb) StopAll(mb);
            if (b.m_Awoken) Call(b, "OnDestroy");
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (Object.IsDead(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            Advance(c);
            if (!c.m_Done) s_Coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c == null) return;
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        static void StopAll(MonoBehaviour owner)
        {
            for (int i = s_Coroutines.Count - 1; i >= 0; i--)
                if (s_Coroutines[i].m_Owner == owner)
                {
                    s_Coroutines[i].m_Done = true;
                    s_Coroutines.RemoveAt(i);
                }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (Object.IsDead(c.m_Owner)) { c.m_Done = true; continue; }
                if (!Ready(c)) continue;
                Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool Ready(Coroutine c)
        {
            if (FrameCount <= c.m_WaitFrame) return false;
            switch (c.m_Wait)
            {
                case WaitForSeconds w: return Time.time >= c.m_ResumeAt - 1e-5f;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.m_Done;
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    c.m_Done = true;
                    Report(e);
                    return;
                }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_WaitFrame = FrameCount;
                if (y is WaitForSeconds w) c.m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
        }
    }

    public static class Time
    {
        /// <summary>Seconds the last frame took (Engine.DeltaTime).</summary>
        public static float deltaTime { get; internal set; }

        /// <summary>Seconds since the start, advanced by each frame.</summary>
        public static float time { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_ResumeAt;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done = true;
        public virtual bool isDone => m_Done;
    }
}
