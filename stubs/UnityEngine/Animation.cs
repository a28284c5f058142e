// Stand-in for Unity's Animator and legacy Animation components (engine stand-in, not the real engine).
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps the parameters the scripts set; there is no state machine or pose.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public bool applyRootMotion { get; set; }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
    }

    // Play(name) runs the named clip for clipLength seconds of game time; clips have no curves here.
    public sealed class Animation : Behaviour
    {
        public float clipLength = 1f;
        string playing;
        float end;

        public bool isPlaying => playing != null && Time.time < end;

        public bool IsPlaying(string name) => isPlaying && playing == name;

        public bool Play(string animation)
        {
            if (string.IsNullOrEmpty(animation))
                return false;
            playing = animation;
            end = Time.time + clipLength;
            return true;
        }
    }
}
