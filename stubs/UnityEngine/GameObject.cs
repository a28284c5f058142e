// Stand-in for Unity's UnityEngine.GameObject (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool selfActive = true, dying;
        internal SceneData sceneData;                  // set on root objects only; null = prefab / detached

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
            SceneManager.ActiveData.AddRoot(this);
        }

        internal GameObject(string name, bool detached)
        {
            this.name = name;
            transform = new Transform { owner = this };
            components.Add(transform);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is accepted here, whereas Unity rejects layers outside 0 to 31 and logs an
        /// error.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(Owner);

        internal SceneData Owner => transform.root.gameObject.sceneData;
        internal bool IsLive => !destroyed && !dying && Owner != null && !Owner.unloaded;

        public void SetActive(bool value)
        {
            if (selfActive != value)
            {
                selfActive = value;
                Loop.Sync(this);
            }
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var parts = name.TrimStart('/').Split('/', 2);
            var candidates = name.StartsWith("/")
                ? SceneManager.LoadedData().SelectMany(s => s.roots.ToArray())
                : SceneManager.AllLiveObjects();
            foreach (var go in candidates)
            {
                if (go.name != parts[0] || !go.activeInHierarchy)
                {
                    continue;
                }
                var hit = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (hit != null && hit.gameObject.activeInHierarchy)
                {
                    return hit.gameObject;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = AddComponentRaw(componentType);
            Loop.Sync(this, false);
            return c;
        }

        /// <summary>
        /// RequireComponent and DisallowMultipleComponent are not applied here. Unity would add the
        /// required components or refuse a duplicate.
        /// </summary>
        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, result, includeInactive);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> result, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            result.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, result, includeInactive);
            }
        }

        /// <summary>
        /// Inactive objects are searched too, unlike Unity's GetComponentInParent(), which skips
        /// components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            {
                var m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == methodName && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length == (value == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
                if (m == null)
                {
                    continue;
                }
                received = true;
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { Arg(value, ps[0].ParameterType) };
                Loop.Protect(() => m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null), b, methodName);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        static object Arg(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            // An object argument, as the Inspector wires one: the active object of that name (the console's `send`).
            if (typeof(Object).IsAssignableFrom(type) && Find(value.ToString()) is GameObject go)
            {
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            // Unity passes the argument as given. Here, for example, the string "3" reaches an int
            // parameter as 3, and enum names are matched case-insensitively.
            return type.IsEnum ? Enum.Parse(type, value.ToString(), true)
                : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
