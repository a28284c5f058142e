/*
 * Fills the profile panel when CommunicationManager reports profile data, and listens only while
 * the component is enabled. The handler stores the profile's ToUid on the profUI_is1_Vchat item,
 * fills four labelled Text fields found by path under island1/Panel, and, for users who are not
 * guests, loads the icon texture a frame later and shows it in prof_is0_icon.
 */
using TorraRex.Img;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex.UI
{
    public class ProfileEvent: MonoBehaviour
    {
        void OnEnable()
        {
            CommunicationManager.OnPutPfDataEventHandler += OnCompleteOnPutPfDataEventAsync;
        }

        void OnDisable()
        {
            CommunicationManager.OnPutPfDataEventHandler -= OnCompleteOnPutPfDataEventAsync;
        }


        public void OnCompleteOnPutPfDataEventAsync(PutPfDataStatusModel data)
        {
            Debug.Log("OnCompleteOnPutPfDataEvent");
            // Records which user's profile is shown in the num field of that item.
            WindowManager.Getitem("profUI_is1_Vchat").GetComponent<ItemData>().num = data.ToUid;
            // Each path must exist with a Text, or GetComponent on a null Find result throws.
            Text t1 = transform.Find("island1/Panel/prof_is1_Company/Text").GetComponent<Text>();
            Text t2 = transform.Find("island1/Panel/prof_is1_name/Text").GetComponent<Text>();
            Text t3 = transform.Find("island1/Panel/prof_is1_hobby/Text").GetComponent<Text>();
            Text t4 = transform.Find("island1/Panel/prof_is1_Birthplace/Text").GetComponent<Text>();
            t2.text = ("氏名: " + data.PubName);
            t1.text = ("会社名: " + data.CoName);
            t3.text = ("所属: " + data.CoBelongs);
            t4.text = ("役職: " + data.CoPosition);

            if (!UserManager.IsGuestUser(data.ToUid))
            {
                // Runs on the next frame; the async lambda then awaits the texture download.
                Observable.NextFrame().Subscribe(async _=> {
                    var u = WorldManager.GetWorldUserInfo(data.ToUid);
                    var url = u.icon;
                    var time = u.icon_time;
                    Debug.Log("icon_time: " + u.icon_time);
                    var tex = await ImageManager.GetTexture2D(url, time);
                    // The sprite covers the whole texture with its pivot at the bottom-left
                    // corner.
                    var sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
                    WindowManager.Getitem("prof_is0_icon").transform.Find("Mask/Image").GetComponent<Image>().sprite = sprite;
                });
            }
        }
    }
}
