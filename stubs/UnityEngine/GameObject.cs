// Stand-in for the Unity engine: GameObject and Component (components by type, activation, messages by name).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// GameObject keeps its Transform as the first entry of m_components and registers itself with
    /// EngineHost when created. Activation changes and added components go through
    /// EngineHost.RefreshActive, which sends the lifecycle messages. Lookups skip destroyed
    /// components. Component forwards its name, tag and lookups to the GameObject that owns it.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal string m_tag = "Untagged";
        internal bool m_dontDestroyOnLoad;
        private readonly Transform m_transform;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            EngineHost.s_objects.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public string tag
        {
            get { return m_tag; }
            // Any string is accepted here, whereas Unity throws when the tag is not defined in the
            // project.
            set { m_tag = value; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed)
                    return false;
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            m_activeSelf = value;
            EngineHost.RefreshActive(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T && c.IsAlive)
                    return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.m_components)
            {
                if (c is T && c.IsAlive)
                    list.Add((T)(object)c);
            }
            foreach (Transform child in go.m_transform.m_children)
                CollectInChildren(child.m_gameObject, includeInactive, list);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = CreateComponent(componentType);
            EngineHost.RefreshActive(this);
            return c;
        }

        // A new component instance (constructor and field initialisers run); no message yet.
        internal Component CreateComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException("Cannot add a component of type " + componentType.Name);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is Behaviour)
                EngineHost.s_behaviours.Add((Behaviour)c);
            return c;
        }

        // By name anywhere among the active objects, or a "a/b/c" path from a root.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (name.Contains("/"))
            {
                // A path: from a root when it starts with '/', else from any active object with the first name.
                bool fromRoot = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = path.Substring(0, slash);
                foreach (GameObject go in EngineHost.s_objects.ToArray())
                {
                    if (go.name != first || !go.activeInHierarchy || (fromRoot && go.transform.m_parent != null))
                        continue;
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineHost.s_objects.ToArray())
            {
                if (go.name == name && go.IsAlive && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        // Calls the method of that name (0 or 1 parameter, any visibility) on every component that has it.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in m_components.ToArray())
            {
                if (!c.IsAlive)
                    continue;
                MethodInfo m = EngineHost.FindMessage(c.GetType(), methodName, value);
                // A component without the method is skipped silently. Unity's SendMessage defaults
                // to RequireReceiver and logs an error when no component receives the message.
                if (m == null)
                    continue;
                EngineHost.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        internal override bool IsAlive
        {
            get { return !m_destroyed && (object)m_gameObject != null && !m_gameObject.m_destroyed; }
        }

        public override string name
        {
            get { return (object)m_gameObject == null ? "" : m_gameObject.name; }
            set { if ((object)m_gameObject != null) m_gameObject.name = value; }
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null)
        {
            m_gameObject.SendMessage(methodName, value);
        }
    }
}
