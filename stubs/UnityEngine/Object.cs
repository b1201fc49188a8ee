// Part of the stand-in of the Unity engine (objects, components, transforms), not the engine itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. Compares equal to null once destroyed, as in Unity.</summary>
    public class Object
    {
        [SerializeField] internal string m_Name = "";
        internal bool m_Destroyed;

        /// <summary>A component's name is its GameObject's name, as in Unity.</summary>
        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set
            {
                if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value ?? "";
                else m_Name = value ?? "";
            }
        }

        internal static bool IsDead(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsDead(a), bn = IsDead(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            if (other is Object o) return this == o;
            return false;
        }

        public override int GetHashCode() => base.GetHashCode();

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (IsDead(obj)) return;
            Engine.RequestDestroy(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return (T)Cloner.Clone(original, parent);
        }

        /// <summary>Keeps the object's root alive across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsDead(go)) return;
            Transform t = go.transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.m_DontDestroy = true;
        }
    }

    /// <summary>An object in the scene: a name, an active flag, a transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        internal bool m_Template;
        internal string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components) AddComponent(type);
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_Template = template;
            // Every object here is a UI object, and a UI object's transform is a RectTransform.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!template) Engine.AddRoot(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                if (p == null) return !m_Template;
                return p.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return m_Transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) return t;
            return default;
        }

        internal string tag
        {
            get => m_Tag;
            // Any string is stored as the tag, and null becomes "Untagged"; Unity instead throws
            // when the tag is not defined in the Tag Manager.
            set => m_Tag = value ?? "Untagged";
        }
    }

    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        public T GetComponent<T>() => m_GameObject == null ? default : m_GameObject.GetComponent<T>();

        public string tag
        {
            get => m_GameObject?.tag;
            set { if (m_GameObject != null) m_GameObject.tag = value; }
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) Engine.RefreshComponent(this);
            }
        }
    }

    /// <summary>A script: the frame loop calls its Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy.</summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>Position, scale and place of a GameObject in the tree.</summary>
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        [SerializeField] internal Vector3 m_Euler = Vector3.zero;

        internal Transform() { }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        /// <summary>World position: the parents' positions added up (rotation and scale are not applied).</summary>
        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition;
            set => m_LocalPosition = m_Parent == null ? value : value - m_Parent.position;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            // Each Euler component is added and taken modulo 360 on its own, so the result can be
            // negative; Unity composes the rotation as a quaternion in local space, so the two
            // agree only for turns about a single axis.
            m_Euler = new Vector3((m_Euler.x + xAngle) % 360f, (m_Euler.y + yAngle) % 360f, (m_Euler.z + zAngle) % 360f);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent) return;
            for (Transform p = parent; p != null; p = p.m_Parent)
                if (p == this) return;
            Vector3 world = position;
            GameObject go = m_GameObject;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else Engine.RemoveRoot(go);
            m_Parent = IsDead(parent) ? null : parent;
            if (m_Parent != null) m_Parent.m_Children.Add(this);
            else if (!go.m_Template && !go.m_Destroyed) Engine.AddRoot(go);
            if (worldPositionStays) position = world;
            Engine.Refresh(go);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (!c.m_Destroyed && c.m_GameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetAsLastSibling()
        {
            // A root object keeps its place here, while Unity also reorders root objects among the
            // scene's roots.
            if (m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Root objects are left where they are, unlike in Unity, even though GetSiblingIndex
            // below reports a root's index.
            if (m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public int GetSiblingIndex() => m_Parent == null ? Engine.RootIndex(m_GameObject) : m_Parent.m_Children.IndexOf(this);
    }

    /// <summary>A transform with the layout values of a UI element.</summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }

        public Vector2 anchoredPosition
        {
            // Anchors and pivot are ignored, so this is just the x and y of localPosition; in
            // Unity it is the pivot's offset from the anchors' reference point.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    internal class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class ScriptableObject : Object { }
}

namespace UnityEngine.Android
{
    internal static class NamespacePlaceholder { }
}

namespace Unity.VisualScripting
{
    internal static class NamespacePlaceholder { }
}

namespace AOT
{
    internal static class NamespacePlaceholder { }
}
