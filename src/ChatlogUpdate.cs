/*
 * Shows chat in the attached Text: a received history replaces the whole text, and each new
 * message is appended as one line. Handlers are attached to the static CommunicationManager events
 * on enable and detached on disable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class ChatlogUpdate : MonoBehaviour
    {
        Text chatLogText;
        void OnEnable()
        {
            CommunicationManager.OnRecieveChatHistoryEventHandler += SetHistory;
            CommunicationManager.OnAddChatMessageEventHandler += AddNewMessage;

            chatLogText = this.GetComponent<Text>();

        }

        void OnDisable()
        {
            // Detaching here stops the static events from calling into this component while it is
            // disabled or destroyed.
            CommunicationManager.OnRecieveChatHistoryEventHandler -= SetHistory;
            CommunicationManager.OnAddChatMessageEventHandler -= AddNewMessage;
        }
        void Update()
        {

        }

        /// <summary>
        /// チャットの履歴を表示
        /// </summary>
        public void SetHistory(MessageListStatusModel data)
        {
            string text = "";
            foreach (var message in data.list)
            {
                // Each entry becomes one "name : message" line, so two entries give two lines,
                // each ending in a newline.
                text = text + message.user_name + " : " + message.msg + "\n";
            }
            chatLogText.text = text;
        }


        /// <summary>
        /// チャットの更新
        /// </summary>
        public void AddNewMessage(string name, string message, string c_time)
        {

            chatLogText.text += name + " : " + message + "\n";
        }

    }
}
