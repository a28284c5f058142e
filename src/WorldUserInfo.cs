/*
 * Shows one entry of a world user list: a name text, a thumbnail and a voice status image, each
 * found by child name in Awake. The name is kept in _name, so a name set while the object is
 * inactive appears once it is enabled. The voice indicator turns green when the status is true and
 * grey otherwise, and is skipped if that child was not found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class WorldUserInfo : MonoBehaviour
    {
        private Image thumbnail;
        private Text userName;
        private Image voiceStatus;
        /// <summary>
        /// Starts empty, so enabling the object before any SetUserName shows a blank name.
        /// </summary>
        private string _name = "";
        private bool isEnable = false;

        private void Awake()
        {
            voiceStatus = transform.Find("Image - Voice status").GetComponent<Image>();
            thumbnail = transform.Find("Image - Thumbnail").GetComponent<Image>();
            userName = transform.Find("Text - User Name").GetComponent<Text>();
        }

        private void OnEnable()
        {
            isEnable = true;
            userName.text = _name;
        }

        private void OnDisable()
        {
            isEnable = false;
        }

        public void SetUserName(string name)
        {
            Debug.Log("SetUserName: " + name + "<<<");
            _name = name;
            if (isEnable)
            {
                userName.text = name;
            }
        }

        public void SetVoiceStatus(bool status)
        {
            if (status)
            {
                if (voiceStatus != null)
                {
                    voiceStatus.color = new Color(0, 1, 0, 1);
                }
            }
            else
            {
                if (voiceStatus != null)
                {
                    voiceStatus.color = new Color(0.5f, 0.5f, 0.5f, 1);
                }
            }
        }
    }

}
