/*
 * Popup that shows an error text with at most one button. SetErrorMessage hides both buttons first
 * and then shows only the one named by the type string, which is one of the ErrorWindowNButtonType
 * constants. The OK button closes the popup and the quit button ends the application.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class ErrorWindow : MonoBehaviour
    {
        [SerializeField]
        private Text errorMessage;
        [SerializeField]
        private Button okButton;
        [SerializeField]
        private Button quitButton;
        // Start is called before the first frame update
        void Start()
        {

        }


        /// <summary>
        /// エラーメッセージ入力
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        public void SetErrorMessage(string message, string type)
        {
            errorMessage.text = message;
            okButton.gameObject.SetActive(false);
            quitButton.gameObject.SetActive(false);

            // A type that matches neither constant, including null, leaves both buttons hidden, so
            // the popup has no button to close it.
            switch (type)
            {
                case ErrorWindowNButtonType.OK:
                    okButton.gameObject.SetActive(true);
                    break;

                case ErrorWindowNButtonType.QUIT:
                    quitButton.gameObject.SetActive(true);
                    break; ;
            }
        }

        public void OnClickCloseButton()
        {
            // Only deactivates this object, so the same window can be shown again later with a new
            // message.
            gameObject.SetActive(false);
        }

        public void OnClickQuitButton()
        {
            // Application.Quit has no effect when running inside the Unity editor.
            Application.Quit();
        }
    }

    public class ErrorWindowNButtonType
    {
        public const string OK = "OK";
        public const string QUIT = "QUIT";
    }
}
