// Stand-in for the Unity engine's player loop: not part of the engine's API. The host and the tests
// drive frames, application messages and a reset through it, and the host asks it what still runs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();

        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// An object outside the scene, as a prefab asset is: it gets no messages until a clone of it
        /// is made with Instantiate.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) {isPrefab = true};
        }

        /// <summary>
        /// One frame: Start for behaviours that have not started, Update for all, then coroutines.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = LiveBehaviours();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.started && behaviour.gameObject.Live && behaviour.enabled)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // Only Update is sent in this loop: no FixedUpdate or LateUpdate ever reaches a
            // behaviour here, while Unity also sends both.
            foreach (var behaviour in behaviours)
            {
                if (behaviour.gameObject.Live && behaviour.enabled && !behaviour.destroyed)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (!Coroutines.Contains(coroutine))
                {
                    continue;
                }
                if (coroutine.Owner.gameObject.Live)
                {
                    coroutine.Step();
                }
                if (coroutine.Done || !coroutine.Owner.gameObject.Live)
                {
                    Coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Whether a coroutine of this behaviour is still running.
        /// </summary>
        public static bool Running(MonoBehaviour owner)
        {
            return Coroutines.Exists(c => ReferenceEquals(c.Owner, owner));
        }

        public static void Run(int frames, float deltaTime)
        {
            for (var i = 0; i < frames; i++)
            {
                Frame(deltaTime);
            }
        }

        public static void Focus(bool hasFocus)
        {
            Broadcast("OnApplicationFocus", hasFocus);
        }

        public static void Pause(bool pauseStatus)
        {
            Broadcast("OnApplicationPause", pauseStatus);
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            // The program keeps running, because the flag is only recorded for the host to read,
            // whereas Unity's Application.Quit ends a built player after sending
            // OnApplicationQuit.
            QuitRequested = true;
        }

        /// <summary>
        /// Destroys every object, clears the prefs, the loaded resources and the log: a clean start.
        /// </summary>
        public static void Reset()
        {
            for (var pass = 0; pass < 10 && Objects.Count > 0; pass++)
            {
                foreach (var go in Objects.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null)
                    {
                        Destroy(go);
                    }
                }
            }
            Objects.Clear();
            Coroutines.Clear();
            PlayerPrefs.DeleteAll();
            Resources.Clear();
            Debug.Lines.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            TouchScreenKeyboard.Close();
            SceneManager.LoadScene(string.Empty);
            QuitRequested = false;
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.gameObject.Live && behaviour.enabled)
                {
                    Send(behaviour, message, args);
                }
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in Objects.ToArray())
            {
                if (!go.Live)
                {
                    continue;
                }
                foreach (var component in go.components)
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        list.Add(behaviour);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Awake once, then OnEnable, for a behaviour that has become live.
        /// </summary>
        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.onEnableCalled && behaviour.gameObject.Live && !behaviour.destroyed)
            {
                behaviour.onEnableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Sleep(MonoBehaviour behaviour)
        {
            if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        /// <summary>
        /// Sends Awake/OnEnable or OnDisable through a hierarchy whose live state has changed.
        /// </summary>
        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            var isLive = go.Live;
            if (wasLive == isLive)
            {
                return;
            }
            foreach (var component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    if (isLive)
                    {
                        Wake(behaviour);
                    }
                    else
                    {
                        Sleep(behaviour);
                        behaviour.StopAllCoroutines();
                    }
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    LiveChanged(child.gameObject, wasLive);
                }
            }
        }

        /// <summary>
        /// Destruction takes effect at once, with OnDisable and OnDestroy sent now, whereas Unity's
        /// Object.Destroy waits until after the current Update loop to destroy the object.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                foreach (var component in go.components.ToArray())
                {
                    DestroyComponent(component);
                }
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                Objects.Remove(go);
                return;
            }
            // A Transform is destroyed like any other component here, while Unity does not allow
            // destroying a Transform on its own and logs an error instead.
            if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Sleep(behaviour);
                behaviour.StopAllCoroutines();
                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }
            component.destroyed = true;
        }

        /// <summary>
        /// Instantiate: the hierarchy, its components and their fields are copied; references into
        /// the original hierarchy are pointed at the copy; then the copy wakes up.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(original, null, map);
            clone.name = original.name + "(Clone)";
            foreach (var copy in map.Values)
            {
                if (copy is Component component)
                {
                    Remap(component, map);
                }
            }
            LiveChanged(clone, false);
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) {tag = source.tag, active = source.active};
            map[source] = go;
            go.components.Clear();
            foreach (var component in source.components)
            {
                var copy = component.CloneFor(go);
                map[component] = copy;
                go.components.Add(copy);
                if (copy is Transform transform)
                {
                    go.transform = transform;
                }
            }
            if (parent != null)
            {
                go.transform.AttachClone(parent);
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        private static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                // Every instance field is visited, private and unserialized ones too, while
                // Unity's Instantiate copies and remaps only serialized fields.
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(component);
                    if (value is Object o && map.TryGetValue(o, out var replacement))
                    {
                        field.SetValue(component, replacement);
                    }
                    else if (value is Object[] array && field.FieldType.IsArray)
                    {
                        var copy = (Object[]) array.Clone();
                        for (var i = 0; i < copy.Length; i++)
                        {
                            if (copy[i] != null && map.TryGetValue(copy[i], out var item))
                            {
                                copy[i] = item;
                            }
                        }
                        field.SetValue(component, copy);
                    }
                }
            }
        }

        /// <summary>
        /// Calls a message by name: the most derived declaration of any visibility. An exception is
        /// logged and the loop goes on, as in the engine.
        /// </summary>
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var type = behaviour.GetType();
            var key = type.FullName + ":" + message + ":" + args.Length;
            if (!Methods.TryGetValue(key, out var method))
            {
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == message && candidate.GetParameters().Length == args.Length)
                        {
                            method = candidate;
                            break;
                        }
                    }
                }
                Methods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                var result = method.Invoke(behaviour, args);
                // Any message returning an IEnumerator is started as a coroutine here, Update and
                // OnEnable included, while Unity does this only for Start and a few other
                // messages.
                if (result is System.Collections.IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
