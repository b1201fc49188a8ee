// Part of the stand-in of the Unity engine (scenes and the filling of a scene's references), not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    /// <summary>
    /// Scenes are builders the start registers by name. LoadScene finishes at the next frame: the
    /// objects not kept by DontDestroyOnLoad are destroyed, the builder runs, the serialized
    /// references of what it made are filled, then Awake/OnEnable run.
    /// </summary>
    public static class SceneManager
    {
        const int MaxDepth = 3;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<MonoBehaviour, object> s_Filled =
            new System.Runtime.CompilerServices.ConditionalWeakTable<MonoBehaviour, object>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static string s_Pending;
        static LoadSceneMode s_PendingMode;

        /// <summary>Name of the scene loaded last (empty before the first load).</summary>
        public static string ActiveSceneName { get; private set; } = "";

        /// <summary>Registers the builder that creates the root objects of scene <paramref name="name"/>.</summary>
        public static void Register(string name, Action builder) => s_Builders[name] = builder;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            s_Pending = sceneName;
            s_PendingMode = mode;
        }

        internal static void ResetAll()
        {
            s_Builders.Clear();
            s_Pending = null;
            ActiveSceneName = "";
        }

        internal static void ProcessPending()
        {
            if (s_Pending == null) return;
            string name = s_Pending;
            LoadSceneMode mode = s_PendingMode;
            s_Pending = null;
            if (!s_Builders.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (GameObject root in Engine.Roots.ToArray())
                    if (!root.m_DontDestroy) Engine.DestroyNow(root);
            ActiveSceneName = name;
            var before = new HashSet<GameObject>(Engine.Roots);
            Engine.s_Suspend++;
            try
            {
                try { builder(); }
                catch (Exception e) { Engine.Report(e); }
                Fill(Engine.Roots.Where(r => !before.Contains(r)).ToList());
            }
            finally
            {
                Engine.s_Suspend--;
            }
            Engine.RefreshAll();
        }

        /// <summary>
        /// Fills the still-empty serialized fields (public or [SerializeField]) of type GameObject,
        /// Transform or a Component of the project's components under <paramref name="root"/>: a
        /// field whose type is a project MonoBehaviour the scene holds once points at it; a field
        /// named ...Prefab gets a template outside the scene; any other gets a new child named after
        /// the field, carrying that component, whose own fields are filled the same way (3 levels).
        /// Null arrays and lists of such types become empty. Each component is filled once.
        /// </summary>
        public static void FillReferences(GameObject root)
        {
            if (root == null) return;
            Engine.s_Suspend++;
            try { Fill(new List<GameObject> { root }); }
            finally { Engine.s_Suspend--; }
            if (Engine.s_Suspend == 0) Engine.RefreshAll();
        }

        static void Fill(List<GameObject> roots)
        {
            var existing = new List<MonoBehaviour>();
            foreach (GameObject r in Engine.Roots) CollectProject(r.transform, existing);
            var work = new List<MonoBehaviour>();
            foreach (GameObject r in roots) CollectProject(r.transform, work);
            foreach (MonoBehaviour mb in work) FillComponent(mb, 0, existing);
        }

        static bool IsProject(Type t) => t.Assembly != typeof(Object).Assembly;

        static void CollectProject(Transform t, List<MonoBehaviour> list)
        {
            foreach (Component c in t.m_GameObject.m_Components)
                if (c is MonoBehaviour mb && !mb.m_Destroyed && IsProject(mb.GetType())) list.Add(mb);
            foreach (Transform child in t.m_Children) CollectProject(child, list);
        }

        static bool IsReferenceType(Type t) =>
            t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);

        static void FillComponent(MonoBehaviour owner, int depth, List<MonoBehaviour> existing)
        {
            // Once only: a field that a builder empties again after filling stays empty, as a
            // field left at None in the scene file.
            if (s_Filled.TryGetValue(owner, out _)) return;
            s_Filled.Add(owner, null);
            foreach (FieldInfo f in UnityEngine.Cloner.SerializedFields(owner.GetType(), false))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(owner);
                if (ft.IsArray && IsReferenceType(ft.GetElementType()) && value == null)
                {
                    f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
                    continue;
                }
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsReferenceType(ft.GetGenericArguments()[0]) && value == null)
                {
                    f.SetValue(owner, Activator.CreateInstance(ft));
                    continue;
                }
                if (!IsReferenceType(ft) || !Object.IsDead(value as Object)) continue;

                bool prefab = f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase);
                if (!prefab && typeof(MonoBehaviour).IsAssignableFrom(ft) && IsProject(ft))
                {
                    List<MonoBehaviour> found = existing.FindAll(m => !m.m_Destroyed && ft.IsInstanceOfType(m));
                    if (found.Count == 1)
                    {
                        f.SetValue(owner, found[0]);
                        continue;
                    }
                }
                if (depth >= MaxDepth) continue;

                GameObject child = new GameObject(f.Name, prefab);
                if (!prefab) child.transform.SetParent(owner.transform, false);
                object made;
                if (ft == typeof(GameObject)) made = child;
                else if (ft == typeof(Transform)) made = child.transform;
                else made = child.AddComponent(ft);
                f.SetValue(owner, made);
                if (made is MonoBehaviour mb && IsProject(mb.GetType())) FillComponent(mb, depth + 1, existing);
            }
        }
    }
}
