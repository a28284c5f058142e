// Stand-in for Unity's ScriptableObject, UnityEngine.Audio, .Video, .Rendering(.Universal), .Android and .Serialization (engine stand-in, not the real engine).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    // Keeps exposed parameters; its groups are "Master" plus the paths listed in groupPaths ("Master/BGM").
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public string[] groupPaths = new string[0];

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);

        // As Unity: every group whose path contains subPath.
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new[] { "Master" }.Concat(groupPaths)
            .Where(p => subPath == null || p.Contains(subPath))
            .Select(p => new AudioMixerGroup { name = p.Substring(p.LastIndexOf('/') + 1), audioMixer = this }).ToArray();
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
    }
}

// Empty in use: a type is declared only so that the namespace exists for other assemblies' using lines.
namespace UnityEngine.Rendering
{
}

namespace UnityEngine.Rendering.Universal
{
    public abstract class ScriptableRendererFeature : ScriptableObject
    {
        public bool isActive { get; private set; } = true;

        public void SetActive(bool active) => isActive = active;
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Microphone = "android.permission.RECORD_AUDIO";
    }
}

namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
