// Stand-in for Unity's UnityEngine.Object, Component and Behaviour (engine stand-in, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        internal virtual bool IsGone => destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsGone;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null))
            {
                Loop.ScheduleDestroy(obj, Time.time + t);
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Clone(original, parent, worldPositionStays, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Clone(original, null, false, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Clone(original, parent, false, (position, rotation));

        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null);

        static Object Clone(Object original, Transform parent, bool stays, (Vector3 p, Quaternion r)? pose)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // This is a shallow copy, so lists, arrays and serializable class instances stay
                // shared with the original, while Unity's Instantiate copies serialized data into
                // the new object.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clone = Cloner.CopyTree(source, map);
            clone.name = source.name + "(Clone)";
            var t = clone.transform;
            if (parent != null)
            {
                t.Attach(parent);
                if (stays)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            else
            {
                SceneManagement.SceneManager.ActiveData.AddRoot(clone);
            }
            if (pose.HasValue)
            {
                t.position = pose.Value.p;
                t.rotation = pose.Value.r;
            }
            Loop.Sync(clone);
            return map[original];
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) => FindAll(type).ToArray();

        public static T FindObjectOfType<T>() where T : Object => (T)FindAll(typeof(T)).FirstOrDefault();

        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in SceneManagement.SceneManager.AllLiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
        internal override bool IsGone => destroyed || (owner != null && owner.destroyed);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => owner.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    if (owner != null)
                    {
                        Loop.Sync(owner, false);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && owner != null && owner.activeInHierarchy;
    }

    // Copies a GameObject tree the way Instantiate does: serialized fields copied, references into the tree remapped.
    static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        internal static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copies = new List<(Component from, Component to)>();
            var root = CopyNode(source, map, copies);
            foreach (var (from, to) in copies)
            {
                CopyFields(from, to, map, 0);
            }
            return root;
        }

        static GameObject CopyNode(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> copies)
        {
            var go = new GameObject(source.name, true) { selfActive = source.activeSelf, layer = source.layer, tag = source.tag };
            map[source] = go;
            var st = source.transform;
            var t = go.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;
            foreach (var c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabled = b.enabled;
                }
                map[c] = copy;
                copies.Add((c, copy));
            }
            foreach (Transform child in st)
            {
                CopyNode(child.gameObject, map, copies).transform.Attach(t);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
            {
                if (Copy(f.GetValue(from), map, depth, out var v))
                {
                    f.SetValue(to, v);
                }
            }
        }

        static bool Copy(object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            switch (value)
            {
                // A null serializable class, list or array field stays null in the clone; Unity's
                // serializer gives the clone a new default instance or an empty collection there.
                case null:
                case string:
                case ValueType:
                    return true;
                case Object o:
                    result = map.TryGetValue(o, out var m) ? m : o;
                    return true;
                case Delegate:
                    return false;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        Copy(a.GetValue(i), map, depth, out var e);
                        arr.SetValue(e, i);
                    }
                    result = arr;
                    return true;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)value)
                {
                    Copy(e, map, depth, out var c);
                    list.Add(c);
                }
                result = list;
                return true;
            }
            if (!IsSerializable(type) || depth > 10)
            {
                return false;
            }
            result = Activator.CreateInstance(type, true);
            // The new event starts without listeners; Unity keeps the persistent listeners stored
            // in serialized data and drops only those added at runtime.
            if (!(value is Events.UnityEventBase))
            {
                CopyFields(value, result, map, depth + 1);
            }
            return true;
        }

        // Fields Unity serializes: public or [SerializeField], not [NonSerialized]; stand-in engine types keep all theirs.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached))
                {
                    return cached;
                }
                var list = new List<FieldInfo>();
                for (var k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType)
                {
                    bool native = k.Namespace != null && k.Namespace.StartsWith("UnityEngine");
                    foreach (var f in k.GetFields(All))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            continue;
                        }
                        if (native || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType)))
                        {
                            list.Add(f);
                        }
                    }
                }
                return fieldCache[type] = list.ToArray();
            }
        }

        internal static bool IsSerializable(Type t)
        {
            // Any struct counts here, marked [Serializable] or not; Unity skips structs without
            // that attribute apart from its own types such as Vector3, leaving them at default in
            // its clone.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Arrays of arrays or of lists pass this check, as do lists of lists below; Unity
                // serializes no nested collections.
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }
    }
}
