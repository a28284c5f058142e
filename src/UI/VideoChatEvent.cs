/*
 * Shows video-call UI in response to three CommunicationManager events. It subscribes in OnEnable
 * and unsubscribes in OnDisable, so the handlers run only while the component is enabled. An
 * incoming call URL opens the UserProf block and loads the URL into its embedded browser. A call
 * request raises a permission dialog whose No button carries the other user's id. A not-available
 * reply hides the profile block and reports that the call went unanswered.
 */
using TorraRex.UI;
using UnityEngine;
using DG.Tweening;
using UniRx;
using Vuplex.WebView;
using Rewired;

namespace TorraRex.UI{
public class VideoChatEvent : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it; each request event overwrites it, even one whose Url is
    /// null.
    /// </summary>
    public static RequestWebCallURLStatusModel Data;
    private void OnEnable()
    {
        CommunicationManager.OnPutWebCallURLEventHandler += OnPutWebCallURLEvent;
        CommunicationManager.OnRequestWebCallURLEventHandler += OnRequestWebCallURLEvent;
        CommunicationManager.OnPutAvailableEventHandler += OnPutAvailableEvent;
    }
    private void OnDisable()
    {
        CommunicationManager.OnPutWebCallURLEventHandler -= OnPutWebCallURLEvent;
        CommunicationManager.OnRequestWebCallURLEventHandler -= OnRequestWebCallURLEvent;
        CommunicationManager.OnPutAvailableEventHandler -= OnPutAvailableEvent;
    }

    private void OnPutWebCallURLEvent(PutWebCallURLStatusModel data)
    {
        Debug.Log("OnPutWebCallURLEvent");
        if(data.Url != null ){
            WindowManager.GetBlock("UserProf").SetActive(true);
            CanvasWebViewPrefab webCallBrowser = WindowManager.Getitem("UserProf_is0_proimage").transform.Find("Browser (GUI)").GetComponent<CanvasWebViewPrefab>();
            // Enable the web call functionality (web camera and microphone access)
            StandaloneWebView.SetAudioAndVideoCaptureEnabled(true);
            Debug.Log(webCallBrowser);
            // The load is deferred by one frame, so it runs after the UserProf block activated
            // above has been enabled.
            Observable.TimerFrame(1).Subscribe(_ => {
                webCallBrowser.WebView.LoadUrl(data.Url);
            });
            var itemData = WindowManager.Getitem("UserProf_is4_full").GetComponent<ItemData>();
            itemData.url = data.Url;
            Debug.Log(itemData.url);
        }
    }    
    
    private void OnRequestWebCallURLEvent(RequestWebCallURLStatusModel data)
    {
        Debug.Log("OnRequestWebCallURLEvent");
        Data = data;
        if(data.Url != null ){
            WindowController.DialogCreate("Web電話", data.Username + "さんとのビデオ通話を許可しますか？","DialogRTC_is2_Yes","DialogRTC_is2_No");
            // Looked up after DialogCreate, once the dialog's items have been built.
            WindowManager.Getitem("DialogRTC_is2_No").GetComponent<ItemData>().num = data.ToUid;
            Debug.Log("data.ToUid" + data.ToUid);
        }
    }    
    private void OnPutAvailableEvent(PutAvailableStatusModel data)
    {
        WindowManager.GetBlock("UserProf").SetActive(false);
        var name = UserManager.GetUserName(data.FromUid);
        WindowController.DialogCreate("Web電話",name + "さんがビデオ通話に出られませんでした","Dialog_Delete");
    }
}
}
