// Stand-in for UnityEngine.GameObject: name, tag, components, active state with the life cycle
// (Awake/OnEnable/OnDisable through EngineLoop), component queries and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_registered;
        private Transform m_transform;

        /// <summary>
        /// A plain field with no check, so any string can be stored, whereas Unity throws when the
        /// assigned tag is not defined.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
            EngineLoop.RegisterTree(this);
        }

        // An object that is not in the scene yet (copies under construction, prefab assets).
        internal GameObject(string name, bool unregistered)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.m_parent)
                {
                    if (!t.gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Active in the hierarchy of the scene (not an asset): the life cycle runs.
        internal bool IsLive
        {
            get
            {
                if (m_destroyed || !activeInHierarchy)
                {
                    return false;
                }
                Transform root = m_transform;
                while (!ReferenceEquals(root.m_parent, null))
                {
                    root = root.m_parent;
                }
                return !root.gameObject.m_isAsset && root.gameObject.m_registered;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasLive = IsLive;
            m_activeSelf = value;
            EngineLoop.LiveChanged(this, wasLive);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = m_transform;
            replacement.m_gameObject = this;
            old.CopyValuesTo(replacement);
            replacement.m_parent = old.m_parent;
            replacement.m_children.AddRange(old.m_children);
            foreach (Transform child in old.m_children)
            {
                child.m_parent = replacement;
            }
            if (!ReferenceEquals(old.m_parent, null))
            {
                int index = old.m_parent.m_children.IndexOf(old);
                old.m_parent.m_children[index] = replacement;
            }
            m_components[m_components.IndexOf(old)] = replacement;
            m_transform = replacement;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }

            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                // A RectTransform replaces the Transform; there is only ever one.
                if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return m_transform;
            }

            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            m_components.Add(component);
            EngineLoop.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T && !component.m_destroyed)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_components)
            {
                if (type.IsInstanceOfType(component) && !component.m_destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component component in m_components)
            {
                if (component is T && !component.m_destroyed)
                {
                    result.Add((T)(object)component);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                CollectInChildren(child.gameObject, includeInactive, result);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        // Calls the named method (public or private, no parameter or one) on every component.
        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component component in m_components.ToArray())
            {
                if (!(component is MonoBehaviour) || component.m_destroyed)
                {
                    continue;
                }
                MethodInfo method = FindMessageMethod(component.GetType(), methodName);
                if (method == null)
                {
                    continue;
                }
                received = true;
                try
                {
                    method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        private static MethodInfo FindMessageMethod(Type type, string methodName)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && method.GetParameters().Length <= 1)
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }
}
