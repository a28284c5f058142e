/*
 * Passes six requests straight to the CommunicationManager singleton: save, fetch and delete for
 * shared key-value data, and the same for per-user key-value data. It adds no logic of its own.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using UnityEngine.XR;

namespace TorraRex
{
    public class UserController : SingletonMonoBehaviour<UserController>
    {

        //******** Network関連のメソット ********

        //KeyValueデータをサーバーに保存する
        public void SaveKeyValue()
        {
            // These take no arguments and return nothing, so what is saved, fetched or deleted is
            // decided inside CommunicationManager.
            CommunicationManager.Instance.SaveKeyValue();
        }

        //KeyValueデータをサーバーから取得する
        public void GetKeyValue()
        {
            CommunicationManager.Instance.GetKeyValue();
        }

        //KeyValueデータをサーバーから削除する
        public void DeleteKeyValue()
        {
            CommunicationManager.Instance.DeleteKeyValue();
        }

        //UserKeyValueデータをサーバーに保存する
        public void SaveUserKeyValue()
        {
            // The per-user variants mirror the three above through separate CommunicationManager
            // methods.
            CommunicationManager.Instance.SaveUserKeyValue();
        }

        //UserKeyValueデータをサーバーから取得する
        public void GetUserKeyValue()
        {
            CommunicationManager.Instance.GetUserKeyValue();
        }

        //UserKeyValueデータをサーバーから削除する
        public void DeleteUserKeyValue()
        {
            CommunicationManager.Instance.DeleteUserKeyValue();
        }

    };
}
