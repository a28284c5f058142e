// Stand-in for Unity's scene / prefab serialization (engine stand-in, not the real engine): the plain JSON format of the spec.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.StandIn
{
    internal static class AssetFormat
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, (string path, string json)> scenes = new();
        static readonly Dictionary<string, Type> types = new();

        // A scene held by an AssetBundle; loadable by its file name without extension.
        internal static void RegisterScene(string scenePath, string sceneJson)
        {
            lock (scenes)
            {
                scenes[Path.GetFileNameWithoutExtension(scenePath)] = (scenePath, sceneJson);
            }
        }

        internal static string SceneJson(string sceneName)
        {
            var name = Path.GetFileNameWithoutExtension(sceneName);
            lock (scenes)
            {
                if (scenes.TryGetValue(name, out var s))
                {
                    return s.json;
                }
            }
            var file = Path.Combine(Engine.DataRoot, "Scenes", name + ".scene");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        internal static string ScenePath(string name)
        {
            lock (scenes)
            {
                return scenes.TryGetValue(name, out var s) ? s.path : "Scenes/" + name + ".scene";
            }
        }

        // A prefab: outside every scene, receives no messages; Instantiate copies it into one.
        internal static GameObject LoadPrefab(string nodeJson) => Build(new[] { JObject.Parse(nodeJson) })[0];

        internal static List<GameObject> BuildScene(string sceneJson) =>
            Build(((JArray)JObject.Parse(sceneJson)["roots"] ?? new JArray()).Cast<JObject>());

        static List<GameObject> Build(IEnumerable<JObject> nodes)
        {
            var pending = new List<(Component, JObject)>();
            var roots = nodes.Select(n => Node(n, null, pending)).ToList();
            foreach (var (component, fields) in pending)
            {
                foreach (var field in fields.Properties())
                {
                    Loop.Protect(() => Set(component, field.Name, field.Value, roots), component, "field " + field.Name);
                }
            }
            return roots;
        }

        static GameObject Node(JObject node, Transform parent, List<(Component, JObject)> pending)
        {
            var go = new GameObject((string)node["name"] ?? "GameObject", true) { selfActive = (bool?)node["active"] ?? true, layer = (int?)node["layer"] ?? 0 };
            var t = go.transform;
            if (parent != null)
            {
                t.Attach(parent);
            }
            t.localPosition = Vector(node["position"]) ?? t.localPosition;
            t.localRotation = node["rotation"] is JArray r ? Quaternion.Euler(Vector(r).Value) : t.localRotation;
            t.localScale = Vector(node["scale"]) ?? t.localScale;
            foreach (JObject c in node["components"] ?? new JArray())
            {
                var type = ComponentType((string)c["type"]);
                if (type == null)
                {
                    Debug.LogWarning("Stand-in asset: unknown component type " + c["type"] + " on " + go.name);
                    continue;
                }
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    continue;
                }
                var component = go.AddComponentRaw(type);
                if (component is Behaviour b && c["enabled"] != null)
                {
                    b.enabled = (bool)c["enabled"];
                }
                if (c["fields"] is JObject fields)
                {
                    pending.Add((component, fields));
                }
            }
            foreach (JObject child in node["children"] ?? new JArray())
            {
                Node(child, t, pending);
            }
            return go;
        }

        static Vector3? Vector(JToken token) => token is JArray a
            ? new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0f)
            : null;

        // Sets a public or [SerializeField] field (or, failing that, a settable property) from its JSON value.
        static void Set(object target, string name, JToken value, List<GameObject> roots)
        {
            for (var k = target.GetType(); k != null; k = k.BaseType)
            {
                var f = k.GetField(name, Members | BindingFlags.DeclaredOnly);
                // Unity's serializer skips public fields marked NonSerialized and readonly fields,
                // but this check sets them too, because it tests only for public visibility or
                // SerializeField.
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    f.SetValue(target, Convert(value, f.FieldType, roots));
                    return;
                }
            }
            // Unity never fills properties from serialized data; this stub falls back to any
            // settable property, public or not, when no matching field is found.
            var p = target.GetType().GetProperty(name, Members);
            if (p?.SetMethod == null)
            {
                // An unknown key in the JSON throws here, and Build reports it through
                // Loop.Protect, whereas Unity quietly ignores serialized data that matches no
                // field.
                throw new MissingFieldException(target.GetType().Name, name);
            }
            p.SetValue(target, Convert(value, p.PropertyType, roots));
        }

        static object Convert(JToken value, Type type, List<GameObject> roots)
        {
            if (value is JObject o && o["ref"] != null)
            {
                var go = Resolve((string)o["ref"], roots);
                if (go == null)
                {
                    throw new ArgumentException("no node " + o["ref"]);
                }
                return type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
            }
            if (value is JObject a && a["asset"] != null)
            {
                var asset = typeof(Object).IsAssignableFrom(type) ? Resources.Load((string)a["asset"], type) : Resources.Load((string)a["asset"]);
                return asset is GameObject g && type != typeof(GameObject) && type != typeof(Object) ? g.GetComponent(type) : asset;
            }
            if (value is JArray array)
            {
                var n = array.Select(x => (float?)(x.Type is JTokenType.Float or JTokenType.Integer ? (float)x : null)).ToArray();
                if (type == typeof(Vector3))
                {
                    return Vector(array).Value;
                }
                if (type == typeof(Vector2))
                {
                    return new Vector2(n[0].Value, n[1].Value);
                }
                if (type == typeof(Color))
                {
                    return new Color(n[0].Value, n[1].Value, n[2].Value, n.Length > 3 ? n[3].Value : 1f);
                }
                if (type == typeof(Quaternion))
                {
                    return n.Length == 4 ? new Quaternion(n[0].Value, n[1].Value, n[2].Value, n[3].Value) : Quaternion.Euler(Vector(array).Value);
                }
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
                var items = array.Select(x => Convert(x, element, roots)).ToList();
                if (type.IsArray)
                {
                    var result = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        result.SetValue(items[i], i);
                    }
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                items.ForEach(x => list.Add(x));
                return list;
            }
            return value.ToObject(type, JsonSerializer.Create(JsonUtility.Settings));
        }

        static GameObject Resolve(string path, List<GameObject> roots)
        {
            var parts = path.Split('/', 2);
            foreach (var root in roots.Where(r => r.name == parts[0]))
            {
                var hit = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                if (hit != null)
                {
                    return hit.gameObject;
                }
            }
            return roots.Select(r => r.transform.Find(path)).FirstOrDefault(t => t != null)?.gameObject;
        }

        // A component class by full or simple name, in every loaded assembly (Client.dll loaded if needed).
        internal static Type ComponentType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var known))
                {
                    return known;
                }
                if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "Client"))
                {
                    try
                    {
                        Assembly.Load(new AssemblyName("Client"));
                    }
                    catch (Exception)
                    {
                        var dll = Path.Combine(AppContext.BaseDirectory, "Client.dll");
                        if (File.Exists(dll))
                        {
                            Assembly.LoadFrom(dll);
                        }
                    }
                }
                var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(x => x != null).ToArray();
                    }
                }).Where(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract && !x.ContainsGenericParameters).ToList();
                return types[name] = all.FirstOrDefault(x => x.FullName == name || x.FullName?.Replace('+', '.') == name)
                    ?? all.FirstOrDefault(x => x.Name == name);
            }
        }
    }
}
