// Stand-in for the Unity player loop, plus the driver API the host uses (EngineLoop is not a Unity
// type). Runs the life cycle by reflection (Awake, OnEnable, OnDisable, Start, Update, LateUpdate,
// FixedUpdate, OnDestroy), coroutines, plug-in answers due next frame, particle systems that play
// on awake, the scene fill of null serialized references, deferred destroys, and the prefab registry
// that Resources.Load<GameObject> reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal sealed class Messages
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo OnDisable;
            public MethodInfo Start;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo FixedUpdate;
            public MethodInfo OnDestroy;
        }

        private static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static readonly List<Action> s_nextFrame = new List<Action>();
        private static int s_frame;
        private static int s_fixedSteps;

        // ------------------------------------------------------------------------------------------
        // Driver API

        public static void Frame()
        {
            s_frame++;
            // Game time is the frame count at a fixed 60 frames a second (frame 3 gives 0.05 s),
            // not measured time as in Unity.
            Time.time = (float)(s_frame / 60.0);
            Input.BeginFrame();

            // All answers run before any Start, FixedUpdate or Update of this frame; an answer
            // queued while these run goes into the emptied list and waits for the next frame.
            Action[] answers = s_nextFrame.ToArray();
            s_nextFrame.Clear();
            foreach (Action answer in answers)
            {
                answer();
            }

            RunPendingStarts();

            // Fixed steps catch up on all game time that has passed, with no cap such as Unity's
            // Time.maximumDeltaTime; the tiny margin keeps rounding from dropping a step that is
            // due exactly now.
            while ((s_fixedSteps + 1) * (double)Time.fixedDeltaTime <= s_frame / 60.0 + 0.000001)
            {
                s_fixedSteps++;
                foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
                {
                    MethodInfo method = Get(behaviour).FixedUpdate;
                    if (method != null && IsRunning(behaviour))
                    {
                        Call(behaviour, method);
                    }
                }
            }

            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                MethodInfo method = Get(behaviour).Update;
                if (method != null && IsRunning(behaviour))
                {
                    Call(behaviour, method);
                }
            }

            ResumeCoroutines();

            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                MethodInfo method = Get(behaviour).LateUpdate;
                if (method != null && IsRunning(behaviour))
                {
                    Call(behaviour, method);
                }
            }

            ProcessDestroys();
            Input.EndFrame();
        }

        public static void Tap(GameObject target)
        {
            Input.QueueTap(target);
        }

        public static void PressKey(KeyCode key)
        {
            Input.QueueKey(key);
        }

        public static GameObject CreatePrefab(string resourcePath)
        {
            string name = resourcePath.Substring(resourcePath.LastIndexOf('/') + 1);
            GameObject prefab = new GameObject(name, true);
            prefab.m_isAsset = true;
            s_prefabs[resourcePath] = prefab;
            return prefab;
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            var result = new List<GameObject>();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (ReferenceEquals(go.transform.m_parent, null) && !go.m_destroyed)
                {
                    CollectTree(go, result);
                }
            }
            return result;
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.m_parent; !ReferenceEquals(t, null); t = t.m_parent)
            {
                path = t.gameObject.name + "/" + path;
            }
            return path;
        }

        // ------------------------------------------------------------------------------------------
        // Engine internals

        // Plug-in stand-ins answer asynchronous calls (a sign-in) at the start of the next frame.
        internal static void RunNextFrame(Action action)
        {
            s_nextFrame.Add(action);
        }

        internal static GameObject FindPrefab(string resourcePath)
        {
            GameObject prefab;
            return s_prefabs.TryGetValue(resourcePath, out prefab) ? prefab : null;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours
        {
            get { return s_behaviours; }
        }

        private static void CollectTree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.m_children)
            {
                CollectTree(child.gameObject, result);
            }
        }

        // Puts a new object tree into the scene's bookkeeping (no life cycle yet).
        internal static void RegisterTree(GameObject go)
        {
            if (!go.m_registered)
            {
                go.m_registered = true;
                s_objects.Add(go);
                foreach (Component component in go.m_components)
                {
                    if (component is MonoBehaviour)
                    {
                        s_behaviours.Add((MonoBehaviour)component);
                    }
                }
            }
            foreach (Transform child in go.transform.m_children)
            {
                RegisterTree(child.gameObject);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (ReferenceEquals(behaviour, null))
            {
                return;
            }
            s_behaviours.Add(behaviour);
            if (component.gameObject.IsLive)
            {
                ActivateBehaviour(behaviour);
            }
        }

        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            bool isLive = go.IsLive;
            if (!wasLive && isLive)
            {
                Activate(go);
            }
            else if (wasLive && !isLive)
            {
                Deactivate(go);
            }
        }

        internal static void EnabledChanged(Behaviour component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (ReferenceEquals(behaviour, null) || !behaviour.gameObject.IsLive)
            {
                return;
            }
            if (behaviour.enabled)
            {
                ActivateBehaviour(behaviour);
            }
            else if (behaviour.m_onEnableCalled)
            {
                behaviour.m_onEnableCalled = false;
                Call(behaviour, Get(behaviour).OnDisable);
            }
        }

        // Awake (after the scene fill) and OnEnable for every component, parent before children.
        internal static void Activate(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                if (!go.IsLive)
                {
                    return;
                }
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (!ReferenceEquals(behaviour, null) && !behaviour.m_destroyed)
                {
                    ActivateBehaviour(behaviour);
                }
                ParticleSystem particles = component as ParticleSystem;
                if (!ReferenceEquals(particles, null) && particles.main.playOnAwake)
                {
                    particles.Stop();
                    particles.Play();
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.IsLive)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void ActivateBehaviour(MonoBehaviour behaviour)
        {
            if (!behaviour.m_awoken)
            {
                behaviour.m_awoken = true;
                SceneFill(behaviour);
                Call(behaviour, Get(behaviour).Awake);
            }
            if (behaviour.enabled && !behaviour.m_onEnableCalled && !behaviour.m_destroyed && behaviour.gameObject.IsLive)
            {
                behaviour.m_onEnableCalled = true;
                Call(behaviour, Get(behaviour).OnEnable);
                if (!behaviour.m_started && !s_pendingStart.Contains(behaviour))
                {
                    s_pendingStart.Add(behaviour);
                }
            }
        }

        // OnDisable for every enabled component; the object's coroutines stop, as in Unity.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (!ReferenceEquals(behaviour, null))
                {
                    Disable(behaviour);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        // A scene would have set these: null serialized Component, GameObject and Sprite fields
        // get a new child named after the field (or a blank Sprite).
        private static void SceneFill(MonoBehaviour behaviour)
        {
            for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                // Classes in UnityEngine namespaces get no fill, so only the game's own classes,
                // from the concrete type up to MonoBehaviour, have their serialized fields filled.
                if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine"))
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type fieldType = field.FieldType;
                    if (!SerializationRules.IsSerialized(field) || fieldType.IsAbstract || fieldType.IsInterface)
                    {
                        continue;
                    }
                    bool isComponent = typeof(Component).IsAssignableFrom(fieldType);
                    if (!isComponent && fieldType != typeof(GameObject) && fieldType != typeof(Sprite))
                    {
                        continue;
                    }
                    if (!ReferenceEquals(field.GetValue(behaviour), null))
                    {
                        continue;
                    }
                    if (fieldType == typeof(Sprite))
                    {
                        field.SetValue(behaviour, new Sprite(field.Name));
                        continue;
                    }
                    GameObject child = new GameObject(field.Name);
                    child.transform.SetParent(behaviour.transform, false);
                    if (fieldType == typeof(GameObject))
                    {
                        field.SetValue(behaviour, child);
                    }
                    else if (fieldType == typeof(Transform))
                    {
                        field.SetValue(behaviour, child.transform);
                    }
                    else
                    {
                        // Any other Component type gets a new instance added to the fresh child,
                        // which Unity never does for an empty reference.
                        field.SetValue(behaviour, child.AddComponent(fieldType));
                    }
                }
            }
        }

        private static bool IsRunning(MonoBehaviour behaviour)
        {
            return behaviour.m_started && behaviour.m_onEnableCalled && !behaviour.m_destroyed && behaviour.gameObject.IsLive;
        }

        private static void RunPendingStarts()
        {
            bool ranAny = true;
            while (ranAny)
            {
                ranAny = false;
                foreach (MonoBehaviour behaviour in s_pendingStart.ToArray())
                {
                    if (behaviour.m_destroyed)
                    {
                        s_pendingStart.Remove(behaviour);
                    }
                    else if (!behaviour.m_started && behaviour.m_onEnableCalled && behaviour.gameObject.IsLive)
                    {
                        s_pendingStart.Remove(behaviour);
                        behaviour.m_started = true;
                        ranAny = true;
                        object result = Call(behaviour, Get(behaviour).Start);
                        if (result is IEnumerator)
                        {
                            StartCoroutine(behaviour, (IEnumerator)result);
                        }
                    }
                }
            }
        }

        private static Messages Get(MonoBehaviour behaviour)
        {
            Type type = behaviour.GetType();
            Messages messages;
            if (!s_messages.TryGetValue(type, out messages))
            {
                messages = new Messages();
                messages.Awake = Find(type, "Awake");
                messages.OnEnable = Find(type, "OnEnable");
                messages.OnDisable = Find(type, "OnDisable");
                messages.Start = Find(type, "Start");
                messages.Update = Find(type, "Update");
                messages.LateUpdate = Find(type, "LateUpdate");
                messages.FixedUpdate = Find(type, "FixedUpdate");
                messages.OnDestroy = Find(type, "OnDestroy");
                s_messages[type] = messages;
            }
            return messages;
        }

        private static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        // As in Unity, an exception in a message is logged and the loop goes on.
        private static object Call(MonoBehaviour behaviour, MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // ------------------------------------------------------------------------------------------
        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            s_coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        // Runs the coroutine up to its next wait: null (next frame), a nested IEnumerator (run in
        // place) or another Coroutine (until that one ends).
        private static void Step(Coroutine coroutine)
        {
            while (true)
            {
                IEnumerator top = coroutine.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine);
                    return;
                }
                if (!moved)
                {
                    coroutine.m_stack.Pop();
                    if (coroutine.m_stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    coroutine.m_stack.Push((IEnumerator)yielded);
                    continue;
                }
                coroutine.m_waitFor = yielded as Coroutine;
                // Every other yielded value counts as a one-frame wait, so Unity's timed yield
                // instructions would not wait out their time here.
                coroutine.m_resumeFrame = s_frame + 1;
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.m_done = true;
            s_coroutines.Remove(coroutine);
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (coroutine.m_done || !s_coroutines.Contains(coroutine))
                {
                    continue;
                }
                if (coroutine.m_waitFor != null && !coroutine.m_waitFor.m_done)
                {
                    continue;
                }
                if (s_frame < coroutine.m_resumeFrame && coroutine.m_waitFor == null)
                {
                    continue;
                }
                coroutine.m_waitFor = null;
                Step(coroutine);
            }
        }

        // ------------------------------------------------------------------------------------------
        // Destroy

        internal static void QueueDestroy(Object obj)
        {
            if (!s_pendingDestroy.Contains(obj))
            {
                s_pendingDestroy.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            Object[] pending = s_pendingDestroy.ToArray();
            s_pendingDestroy.Clear();
            foreach (Object obj in pending)
            {
                if (obj.m_destroyed)
                {
                    continue;
                }
                if (obj is GameObject)
                {
                    DestroyGameObject((GameObject)obj);
                }
                else if (obj is Transform)
                {
                    // Destroying a Transform takes its whole GameObject down here, while Unity
                    // refuses to destroy a Transform and logs an error instead.
                    DestroyGameObject(((Transform)obj).gameObject);
                }
                else if (obj is Component)
                {
                    DestroyComponent((Component)obj);
                }
                else
                {
                    obj.m_destroyed = true;
                }
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.IsLive)
            {
                Deactivate(go);
            }
            Transform parent = go.transform.m_parent;
            if (!ReferenceEquals(parent, null))
            {
                parent.m_children.Remove(go.transform);
            }
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (Component component in go.m_components.ToArray())
            {
                DestroyComponent(component);
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        // The behaviour's coroutines stop, and OnDisable runs if OnEnable had run.
        private static void Disable(MonoBehaviour behaviour)
        {
            s_coroutines.RemoveAll(c => ReferenceEquals(c.m_owner, behaviour));
            if (behaviour.m_onEnableCalled)
            {
                behaviour.m_onEnableCalled = false;
                Call(behaviour, Get(behaviour).OnDisable);
            }
        }

        private static void DestroyComponent(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (!ReferenceEquals(behaviour, null))
            {
                Disable(behaviour);
                if (behaviour.m_awoken)
                {
                    Call(behaviour, Get(behaviour).OnDestroy);
                }
                s_behaviours.Remove(behaviour);
                s_pendingStart.Remove(behaviour);
            }
            if (!(component is Transform))
            {
                component.gameObject.m_components.Remove(component);
            }
            component.m_destroyed = true;
        }
    }
}
