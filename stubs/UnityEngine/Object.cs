// Stand-in for UnityEngine.Object: names, instance ids, Instantiate (a copy of the GameObject tree with
// its components and field values, references inside the tree remapped to the copies), Destroy (at the
// end of the frame), and Unity's "destroyed equals null" comparison.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextInstanceId = 0;

        private readonly int m_instanceId = System.Threading.Interlocked.Increment(ref s_nextInstanceId);
        private string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return NameCore; }
            set { NameCore = value; }
        }

        internal virtual string NameCore
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Equals here is plain reference equality and ignores m_destroyed, so a destroyed object
        /// does not equal null through Equals, unlike Unity, whose Equals follows the same
        /// destroyed-is-null rule as ==.
        /// </summary>
        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent);
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null);
        }

        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                EngineLoop.QueueDestroy(obj);
            }
        }

        // ------------------------------------------------------------------------------------------
        // Copying

        private static Object Clone(Object original, Transform parent)
        {
            GameObject sourceGo = original as GameObject;
            if (ReferenceEquals(sourceGo, null) && original is Component)
            {
                sourceGo = ((Component)original).gameObject;
            }
            if (ReferenceEquals(sourceGo, null))
            {
                // Plain assets (ScriptableObject, Sprite...): a field-by-field copy.
                Object copyAsset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copyAsset, new Dictionary<Object, Object>());
                copyAsset.name = original.name + "(Clone)";
                return copyAsset;
            }

            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneTree(sourceGo, map, pairs);
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = sourceGo.name + "(Clone)";

            // The copy enters the scene (as a root or under the parent) and its life cycle starts.
            if (!ReferenceEquals(parent, null))
            {
                copy.transform.SetParentInternal(parent, false);
            }
            EngineLoop.RegisterTree(copy);
            if (copy.IsLive)
            {
                EngineLoop.Activate(copy);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.m_activeSelf = source.m_activeSelf;
            copy.tag = source.tag;
            if (source.transform is RectTransform)
            {
                copy.ReplaceTransform(new RectTransform());
            }
            source.transform.CopyValuesTo(copy.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;

            foreach (Component component in source.m_components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                componentCopy.m_gameObject = copy;
                copy.m_components.Add(componentCopy);
                map[component] = componentCopy;
                pairs.Add(new KeyValuePair<Component, Component>(component, componentCopy));
            }

            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.m_parent = copy.transform;
                copy.transform.m_children.Add(childCopy.transform);
            }
            return copy;
        }

        // Serialized fields are copied (lists, arrays and [Serializable] objects cloned); other
        // fields keep what the new instance's initializers gave them, except plain values and
        // engine object references, which are copied too.
        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
                {
                    break;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(source);
                    if (SerializationRules.IsSerialized(field))
                    {
                        field.SetValue(target, CloneValue(value, map));
                    }
                    else if (value == null || field.FieldType.IsValueType || value is string || value is Object)
                    {
                        // Copying non-serialized plain values and references differs from Unity,
                        // whose Instantiate leaves non-serialized fields at what the new
                        // instance's own initializers give.
                        field.SetValue(target, Remap(value, map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            Object mapped;
            if (!ReferenceEquals(obj, null) && map.TryGetValue(obj, out mapped))
            {
                return mapped;
            }
            return value;
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            // A null serialized array, list or [Serializable] object stays null in the copy,
            // whereas Unity's serializer hands the clone an empty array or list or a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object)
            {
                return Remap(value, map);
            }
            if (value is Array)
            {
                Array array = (Array)value;
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CloneValue(array.GetValue(i), map), i);
                }
                return arrayCopy;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)value;
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    listCopy.Add(CloneValue(item, map));
                }
                return listCopy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                for (Type type = value.GetType(); type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(copy, SerializationRules.IsSerialized(field) ? CloneValue(field.GetValue(value), map) : field.GetValue(value));
                    }
                }
                return copy;
            }
            return value;
        }
    }

    internal static class SerializationRules
    {
        // Unity's rule: public or [SerializeField], not static, const, readonly or [NonSerialized].
        public static bool IsSerialized(FieldInfo field)
        {
            // Only the field's modifiers and attributes are checked, not its type, so a public
            // Dictionary or interface-typed field counts as serialized here, while Unity's
            // serializer skips such types.
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }
    }
}
