// Stand-in for Unity's AssetBundle, read from the stand-in's JSON bundle format (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // { "scenes": { "Assets/Worlds/W.unity": { "roots": [...] } }, "assets": { "name": node } }
    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> scenes = new Dictionary<string, string>();
        readonly Dictionary<string, string> assets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        bool unloaded;

        // Reads a bundle and makes its scenes loadable by name; null (with an error logged) when the data is no bundle.
        internal static AssetBundle FromBytes(byte[] data, string bundleName)
        {
            JObject root;
            try
            {
                root = JObject.Parse(Encoding.UTF8.GetString(data ?? new byte[0]));
            }
            catch (Exception e)
            {
                Debug.LogError("AssetBundle " + bundleName + ": not a bundle (" + e.Message + ")");
                return null;
            }
            var bundle = new AssetBundle { name = bundleName };
            foreach (JProperty p in (root["scenes"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                bundle.scenes[p.Name] = p.Value.ToString();
                AssetFormat.RegisterScene(p.Name, p.Value.ToString());
            }
            foreach (JProperty p in (root["assets"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                bundle.assets[p.Name] = p.Value.ToString();
            return bundle;
        }

        public bool isStreamedSceneAssetBundle => scenes.Count > 0;

        public string[] GetAllScenePaths() => scenes.Keys.ToArray();

        // By asset name or by a path whose file name is that name; the same prefab on every call.
        public T LoadAsset<T>(string name) where T : Object
        {
            if (unloaded || name == null)
                return null;
            string key = assets.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                ?? assets.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase));
            if (key == null)
                return null;
            if (!loaded.TryGetValue(key, out GameObject prefab) || prefab == null)
                loaded[key] = prefab = AssetFormat.LoadPrefab(assets[key]);
            if (prefab is T t)
                return t;
            return typeof(Component).IsAssignableFrom(typeof(T)) ? prefab.GetComponent<T>() : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (GameObject go in loaded.Values)
                {
                    if (go != null)
                        Destroy(go);
                }
            }
            loaded.Clear();
        }
    }
}
