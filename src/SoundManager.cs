/*
 * Maps 0–1 slider values onto decibel parameters of an AudioMixer and passes voice chat volume on
 * to VivoxManager.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace TorraRex
{
    public class SoundManager : SingletonMonoBehaviour<SoundManager>
    {
        [SerializeField]
        private AudioMixer mixer;

        public void SetMasterVolume(float value)
        {
            // Linear map from 0..1 to -80..0 dB: 0 gives -80, 0.5 gives -40 and 1 gives 0;
            // SetFloat returns false if the name is not an exposed mixer parameter.
            float volume = -80 + (80 * value);
            Debug.Log("Master: " + volume);

            mixer.SetFloat("MasterVolume", volume);
        }

        public void SetBGMVolume(float value)
        {
            float volume = -80 + (80 * value);
            Debug.Log("BGM: " + volume);

            mixer.SetFloat("BGMVolume", volume);
        }

        public void SetSEVolume(float value)
        {
            float volume = -80 + (80 * value);
            Debug.Log("SE: " + volume);

            mixer.SetFloat("SEVolume", volume);
        }

        public void SetVoiceChatVolume(float value)
        {
            // プレイヤーボイス音量をセット
            VivoxManager.Instance.SetPlayerVolume(value);
        }

        public AudioMixerGroup GetAudioMixerGroup(string name)
        {
            // Returns the first group whose path matches name, or null when none do.
            AudioMixerGroup[] audioMixerGroup = mixer.FindMatchingGroups(name);
            if (audioMixerGroup.Length > 0)
                return audioMixerGroup[0];

            return null;
        }
    }
}
