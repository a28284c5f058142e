// Stand-in for Unity's Resources and TextAsset (engine stand-in, not the real engine): files under Engine.DataRoot/Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            lock (cache)
            {
                if (cache.TryGetValue((path, type), out var hit) && hit)
                {
                    return hit;
                }
                var found = Find(path, type);
                if (found != null)
                {
                    cache[(path, type)] = found;
                }
                return found;
            }
        }

        static Object Find(string path, Type type)
        {
            var file = Path.Combine(StandIn.Engine.DataRoot, "Resources", path);
            var name = Path.GetFileName(path);
            bool component = typeof(Component).IsAssignableFrom(type) || type.IsInterface;
            if ((type.IsAssignableFrom(typeof(GameObject)) || component) && File.Exists(file + ".prefab"))
            {
                if (type == typeof(GameObject))
                {
                    var loaded = StandIn.AssetFormat.LoadPrefab(File.ReadAllText(file + ".prefab"));
                    loaded.name = name;
                    return loaded;
                }
                var prefab = (GameObject)Load(path, typeof(GameObject));
                return component ? prefab.GetComponent(type) : prefab;
            }
            foreach (var ext in new[] { ".json", ".txt" })
            {
                if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ext))
                {
                    return new TextAsset(File.ReadAllText(file + ext)) { name = name };
                }
            }
            if (!File.Exists(file + ".png"))
            {
                return null;
            }
            if (type == typeof(Sprite))
            {
                var tex = (Texture2D)Load(path, typeof(Texture2D));
                var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file + ".png"));
                tex.name = name;
                return tex;
            }
            return null;
        }

        /// <summary>
        /// This stub frees nothing and hands back an operation that is already complete, so every
        /// cached asset stays loaded; Unity instead unloads unreferenced assets during the
        /// following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
