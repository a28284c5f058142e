// Stand-in for Unity's UnityEngine.SceneManagement (engine stand-in, not the real engine): scenes from the stand-in JSON format.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        public string name, path;
        public bool isLoaded, unloaded;
        public readonly List<GameObject> roots = new();

        public void AddRoot(GameObject go)
        {
            go.transform.Detach();
            go.sceneData = this;
            roots.Add(go);
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;
        public string path => data?.path;
        public bool isLoaded => data != null && data.isLoaded;
        public bool IsValid() => data != null && !data.unloaded;
        public int rootCount => data?.roots.Count ?? 0;
        /// <summary>
        /// This stub returns the roots of an unloaded scene and an empty array for a default Scene,
        /// whereas Unity throws an ArgumentException when the scene is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];

        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> loaded = new();
        static SceneData active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => loaded.Count;

        internal static SceneData ActiveData
        {
            get
            {
                if (active == null || active.unloaded)
                {
                    active = loaded.FirstOrDefault();
                }
                if (active == null)
                {
                    active = new SceneData { name = "Untitled", path = "", isLoaded = true };
                    loaded.Add(active);
                }
                return active;
            }
        }

        internal static List<SceneData> LoadedData() => loaded.ToList();

        // Every object of every loaded scene, depth first, in scene order.
        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            foreach (var s in LoadedData())
            {
                foreach (var root in s.roots.ToArray())
                {
                    foreach (var go in Walk(root))
                    {
                        yield return go;
                    }
                }
            }
        }

        internal static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
            {
                foreach (var g in Walk(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        public static Scene GetActiveScene() => new Scene(ActiveData);

        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name || s.path == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded || scene.data.unloaded)
            {
                return false;
            }
            active = scene.data;
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null || scene.data == null || scene.data.unloaded)
            {
                throw new ArgumentException("MoveGameObjectToScene needs a root GameObject and a valid scene.");
            }
            scene.data.AddRoot(go);
            Loop.Sync(go);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (Check(sceneName))
            {
                Engine.Post(() => LoadNow(sceneName, mode));
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Check(sceneName))
            {
                return null;
            }
            var op = new AsyncOperation();
            Engine.Post(() =>
            {
                op.progress = 0.9f;
                Engine.Post(() =>
                {
                    LoadNow(sceneName, mode);
                    op.Complete();
                });
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = loaded.FirstOrDefault(s => s.name == sceneName || s.path == sceneName);
            if (scene == null)
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            // This stub unloads any loaded scene, the last one included, which leaves no scene
            // until ActiveData creates an "Untitled" one; Unity refuses to unload the last loaded
            // scene and returns null.
            var op = new AsyncOperation();
            Engine.Post(() =>
            {
                UnloadNow(scene);
                op.Complete();
            });
            return op;
        }

        static bool Check(string sceneName)
        {
            if (AssetFormat.SceneJson(sceneName) != null)
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            var json = AssetFormat.SceneJson(sceneName);
            if (json == null)
            {
                Check(sceneName);
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in loaded.ToList())
                {
                    UnloadNow(s);
                }
            }
            var name = System.IO.Path.GetFileNameWithoutExtension(sceneName);
            var scene = new SceneData { name = name, path = AssetFormat.ScenePath(name) };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
            }
            foreach (var root in AssetFormat.BuildScene(json))
            {
                scene.AddRoot(root);
            }
            foreach (var root in scene.roots.ToArray())
            {
                Loop.Sync(root);
            }
            scene.isLoaded = true;
            foreach (var handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                Loop.Protect(() => ((UnityAction<Scene, LoadSceneMode>)handler)(new Scene(scene), mode), null, "sceneLoaded");
            }
        }

        internal static void UnloadNow(SceneData scene)
        {
            foreach (var root in scene.roots.ToArray())
            {
                Loop.DestroyNow(root);
            }
            scene.isLoaded = false;
            scene.unloaded = true;
            loaded.Remove(scene);
        }
    }
}
