// Stand-in for the Unity engine: UnityEngine.Object (destroyed == null, Destroy at the end of the frame,
// Instantiate by cloning the hierarchy, FindObjectOfType) and the [SerializeField] attribute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        private string m_name = "";
        internal bool m_destroyed;
        internal bool m_destroyPending;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        internal virtual bool IsAlive
        {
            get { return !m_destroyed; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || !a.IsAlive;
            bool bNull = (object)b == null || !b.IsAlive;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && (object)o == null)
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Destroy takes effect at the end of the current frame (EngineHost.Frame).
        public static void Destroy(Object obj)
        {
            if (obj == null || obj.m_destroyPending)
                return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            obj.m_destroyPending = true;
            EngineHost.s_pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
                go = ((Component)target).gameObject;
            if ((object)go != null)
                go.m_dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            Component component = original as Component;
            if ((object)source == null && (object)component != null)
                source = component.gameObject;
            if ((object)source == null)
                throw new ArgumentException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");

            GameObject clone = Cloner.Clone(source, parent, worldPositionStays, out Dictionary<Object, Object> map);
            return (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in EngineHost.s_objects.ToArray())
            {
                if (go == null || !go.activeInHierarchy)
                    continue;
                if (typeof(T) == typeof(GameObject))
                    return go as T;
                foreach (Component c in go.m_components)
                {
                    if (c is T && c.IsAlive)
                        return c as T;
                }
            }
            return null;
        }
    }

    // Instantiate: clones a GameObject hierarchy, new component instances, serialized fields copied,
    // references into the cloned hierarchy remapped onto the clones.
    internal static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent, bool worldPositionStays, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();

            // Build the clone inactive at the root so no message runs before the fields are set.
            GameObject root = CloneObject(source, map, pairs);
            root.name = source.name + "(Clone)";
            bool rootActive = source.m_activeSelf;
            root.m_activeSelf = false;
            if (parent != null)
                root.transform.SetParentSilently(parent, false);
            if (parent == null || worldPositionStays)
                root.transform.position = source.transform.position;

            foreach (var pair in pairs)
                CopyFields(pair.Key, pair.Value, map);

            if (rootActive)
                root.SetActive(true);
            return root;
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(source.name, true);
            map[source] = go;
            go.m_tag = source.m_tag;
            go.m_activeSelf = source.m_activeSelf;
            Transform st = source.transform;
            Transform t = go.transform;
            map[st] = t;
            t.m_localPosition = st.m_localPosition;
            t.m_localScale = st.m_localScale;
            t.m_localRotation = st.m_localRotation;

            foreach (Component c in source.m_components)
            {
                if (c is Transform || !c.IsAlive)
                    continue;
                Component nc = go.CreateComponent(c.GetType());
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.m_children)
            {
                if (!child.gameObject.IsAlive)
                    continue;
                GameObject cc = CloneObject(child.gameObject, map, pairs);
                cc.transform.m_parent = t;
                t.m_children.Add(cc.transform);
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour)
                ((Behaviour)to).m_enabled = ((Behaviour)from).m_enabled;
            for (Type type = from.GetType(); type != null && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                        f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral)
                return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (!IsSerializableType(f.FieldType))
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        // Types Unity serializes: primitives, enums, strings, Objects, the engine's value types,
        // [Serializable] classes and structs, and arrays / List<T> of those.
        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (typeof(Delegate).IsAssignableFrom(t))
                return false;
            // A nested array or List, such as int[][] or List<int[]>, counts as serialized here
            // and is deep-copied by Instantiate, whereas Unity's serializer skips jagged arrays
            // and nested containers.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType)
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Namespace == "UnityEngine")
                return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field value is copied as null here, whereas Unity's serializer gives a cloned
            // null string, array or List field an empty value.
            if (value == null || depth > 10)
                return value;
            Object uo = value as Object;
            if ((object)uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && type.Namespace == "UnityEngine"))
                return value;
            if (type.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
                return dst;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in src)
                    dst.Add(CopyValue(item, map, depth + 1));
                return dst;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                // Plain [Serializable] values (classes and structs): a deep copy of their serialized fields.
                object copy;
                try { copy = Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { return value; }
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsSerialized(f))
                            f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            return value;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
