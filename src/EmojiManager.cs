/*
 * Spawns an emote prefab, loaded by name from Resources/Emote, at the parent's origin and destroys
 * it two seconds later.
 */
using UnityEngine;

public class EmojiManager : MonoBehaviour
{
    public void OnClick(string objectname)
    {
        //任意のオブジェクトのプレファブを読み込み
        GameObject emojiPrefab = (GameObject)Resources.Load("Emote/" + objectname);
        //読み込んだプレファブをインスタンス化
        GameObject emojiInstance = Instantiate(emojiPrefab , new Vector3(0,0,0), Quaternion.identity, transform);
        Destroy (emojiInstance, 2.0f);

    }
}
