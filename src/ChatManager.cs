/*
 * Shows the room's text chat in one UI Text inside a scroll view. SetHistory replaces the whole
 * log when the player enters, AddNewMessage appends one line at a time after that, and both then
 * refit the scroll content to the new text height. Sending is handed on to CommunicationManager
 * and does not write to the log itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class ChatManager : SingletonMonoBehaviour<ChatManager>
    {
        //チャットログ
        [SerializeField]
        private ScrollRect scrollRect = default;
        //チャットログ
        [SerializeField]
        private GameObject scrollContent = default;
        //チャットログ
        [SerializeField]
        private Text chatLogText = default;


        /// <summary>
        /// 入室時にチャットログをセット
        /// </summary>
        /// <param name="data"></param>
        public void SetHistory(MessageListStatusModel data)
        {
            string messageLog = "";

            data.list.Reverse();

            foreach (Message message in data.list)
            {
                // Each message becomes one "name : text" line ending in a newline, so the log
                // always ends with an empty line.
                messageLog += message.user_name + " : " + message.msg + "\n";
            }

            chatLogText.text = messageLog;
            // The content size fitter recomputes the content height from the new text, so the
            // scroll rect can reach every line.
            scrollContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        }

        /// <summary>
        /// 新しいメッセージを描画
        /// </summary>
        public void AddNewMessage(string name, string message, string c_time)
        {
            // Uses the same "name : message" form as SetHistory, so appended lines match the
            // history already shown.
            chatLogText.text += name + " : " + message + "\n";
            scrollContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        }

        /// <summary>
        /// メッセージを送信
        /// </summary>
        public void SendChatMessage(int worldId, string message)
        {
            CommunicationManager.Instance.SendMsg(worldId, message);
        }

        private string CtimeToChatTime(string c_time)
        {
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read.
            DateTime date = DateTime.Parse(c_time);

            // The parts are not zero-padded, so a minute of 7 prints as "7", not "07".
            return date.Year + "/" + date.Month + "/" + date.Day + " " + date.Hour + ":" + date.Minute + ":" + date.Second;
        }
    }
}
