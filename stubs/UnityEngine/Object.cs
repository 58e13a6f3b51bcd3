// Stand-in for Unity's objects, components, MonoBehaviour's life and coroutines, and the player loop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal System.Func<Object> maker;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || b is null) && Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool Dead(Object o) => o is null || o.destroyed;

        /// <summary>
        /// The copy is rebuilt by the function given to Resources.Add rather than cloned as Unity
        /// does, so changes made to the prefab are lost.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copy = (GameObject)Resources.Copy(original);
            copy.transform.parent = parent;
            parent.children.Add(copy.transform);
            copy.Wake();
            return copy as T;
        }

        /// <summary>
        /// Removes at once, not at the end of the frame as in Unity, and ignores anything but a
        /// GameObject, where Unity would also remove a component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go && !go.destroyed)
            {
                go.transform.Siblings.Remove(go.transform);
                go.Remove();
            }
        }

        /// <summary>
        /// Lists only woken MonoBehaviours, inactive ones included; Unity's version skips inactive
        /// objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => MonoBehaviour.live.OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public string tag;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public bool activeInHierarchy => activeSelf && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : Transform.roots.Contains(transform));

        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            transform.parent = parent;
            if (parent != null || !Resources.loading)
            {
                transform.Siblings.Add(transform);
            }
        }

        /// <summary>
        /// Needs the full path from a root and also finds inactive objects; Unity also matches a
        /// bare name, and only finds active objects.
        /// </summary>
        public static GameObject Find(string path) => Transform.roots.SelectMany(r => r.gameObject.Walk()).FirstOrDefault(g => g.Path == path);
        /// <summary>
        /// An undefined tag gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Transform.roots.SelectMany(r => r.gameObject.Walk()).Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                behaviour.Wake();
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Includes inactive children, which Unity's default call skips.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Walk().SelectMany(g => g.components.OfType<T>()).ToArray();
        string Path => transform.parent == null ? name : transform.parent.gameObject.Path + "/" + name;
        IEnumerable<GameObject> Walk() => transform.children.SelectMany(c => c.gameObject.Walk()).Prepend(this);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        internal void Wake()
        {
            foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Wake();
                }
            }
        }

        internal void Remove()
        {
            destroyed = true;
            foreach (var component in components)
            {
                component.destroyed = true;
                MonoBehaviour.live.Remove(component as MonoBehaviour);
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Remove();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }
        internal List<Transform> Siblings => parent == null ? roots : parent.children;

        public void SetAsLastSibling()
        {
            Siblings.Remove(this);
            Siblings.Add(this);
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Component
    {
        const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal bool awoken;
        bool started;
        readonly List<Routine> routines = new List<Routine>();

        internal void Wake()
        {
            awoken = true;
            live.Add(this);
            SendMessage("Awake");
        }

        /// <summary>
        /// Calls only this behaviour and ignores a missing method; Unity calls every behaviour on
        /// the GameObject and reports an error when none has the method.
        /// </summary>
        public void SendMessage(string methodName)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var found = type.GetMethod(methodName, Methods);
                if (found != null)
                {
                    found.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        internal void Frame()
        {
            if (!started)
            {
                started = true;
                SendMessage("Start");
            }
            SendMessage("Update");
            foreach (var routine in routines.ToArray())
            {
                if (routines.Contains(routine) && !routine.Step())
                {
                    routines.Remove(routine);
                }
            }
        }

        public void StartCoroutine(IEnumerator routine) => Begin(routine, null);

        public void StartCoroutine(string methodName) => Begin((IEnumerator)GetType().GetMethod(methodName, Methods).Invoke(this, null), methodName);

        public void StopCoroutine(string methodName) => routines.RemoveAll(r => r.name == methodName);

        void Begin(IEnumerator body, string name)
        {
            var routine = new Routine { body = body, name = name };
            if (routine.Step())
            {
                routines.Add(routine);
            }
        }

        class Routine
        {
            internal IEnumerator body;
            internal string name;
            internal float until;

            internal bool Step()
            {
                if (Time.time < until)
                {
                    return true;
                }
                if (!body.MoveNext())
                {
                    return false;
                }
                until = body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return true;
            }
        }
    }

    public static class PlayerLoop
    {
        public static void Run(float seconds)
        {
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            for (int frame = 0; frame < seconds * rate; frame++)
            {
                Time.unscaledDeltaTime = 1f / rate;
                Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
                Time.time += Time.deltaTime;
                foreach (var behaviour in MonoBehaviour.live.ToArray())
                {
                    if (behaviour.gameObject.activeInHierarchy)
                    {
                        behaviour.Frame();
                    }
                }
            }
        }
    }
}
