using UnityEngine;

public class EmojiManager : MonoBehaviour
{
    public void OnClick(string objectname)
    {
        //任意のオブジェクトのプレファブを読み込み
        GameObject emojiPrefab = (GameObject)Resources.Load("Emote/" + objectname);
        Transform parentTransform = transform;
        //読み込んだプレファブをインスタンス化
        GameObject avatarInstance = Instantiate(emojiPrefab , new Vector3(0,0,0), Quaternion.identity, parentTransform);
        // Each emote removes itself after 2 seconds.
        Destroy (avatarInstance, 2.0f);

    }
}
