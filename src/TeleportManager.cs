/*
 * Builds the list of location buttons from the Teleporter objects in the scene and moves the
 * player to the chosen one. FindTeleporter instantiates one prefab per teleporter, snapshots its
 * name and pose into teleportInfoList, and binds both of its buttons to that list index. The
 * instant button sets position and rotation on AvatarController directly, while the navigation
 * button hands the name and position to AvatarController.StartPlayerNavMesh. FindTeleporter
 * numbers from 0 without clearing, so ClearTeleporterInfo has to run before a second search to
 * keep button indexes matching list entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class TeleportManager : SingletonMonoBehaviour<TeleportManager>
    {
        [SerializeField]
        private GameObject selectTeleporterCanvasPrefab; // ロケーション一覧用Canvas
        [SerializeField]
        private GameObject selectTeleporterListView; // ロケーション一覧表示
        /// <summary>
        /// Entry i belongs to the i-th button created; it is created in Start, so searches must
        /// come after it.
        /// </summary>
        private List<TeleporterInfo> teleportInfoList; // ロケーションリスト

        // Start is called before the first frame update
        void Start()
        {
            // ロケーションリストを初期化する
            teleportInfoList = new List<TeleporterInfo>();
        }

        // シーン内のロケーションオブジェクトを集める
        public void FindTeleporter()
        {
            int no = 0;

            // シーン内のロケーションオブジェクトを取得する
            Teleporter[] teleporters = FindObjectsOfType<Teleporter>();

            // 見つかったロケーションから名称と座標を取得して情報を保存する
            foreach (Teleporter teleporter in teleporters)
            {
                // ロケーション選択用のボタンを作る
                GameObject buttonInstance = Instantiate(selectTeleporterCanvasPrefab, selectTeleporterListView.transform, false);

                // A fresh copy on each pass, so both listeners of a button keep that button's
                // index rather than the loop's final count.
                int number = no;

                // テレポートボタンを取得する
                Button instantlyButton = buttonInstance.transform.Find("Button - Instantly").GetComponent<Button>();
                instantlyButton.onClick.AddListener(delegate () { OnClickSelectTeleporterInstantlyButton(number); });

                // 移動ボタンを取得する
                Button naviMeshButton = buttonInstance.transform.Find("Button - NaviMesh").GetComponent<Button>();
                naviMeshButton.onClick.AddListener(delegate () { OnClickSelectTeleporterNaviMeshButton(number); });

                TeleporterInfo info = new TeleporterInfo();

                info.no = no;

                // 現在の座標情報を渡す
                info.name = teleporter.GetTeleporterName();
                // Name and pose are copied now, so a teleporter moved afterwards still sends the
                // player to where it stood when the list was built.
                info.position = teleporter.GetTeleporterPosition();
                info.rotation = teleporter.GetTeleporterRotation();
                info.teleporter = teleporter;
                info.gameObject = buttonInstance;
                info.instantlyButton = instantlyButton;
                info.naviMeshButton = naviMeshButton;

                // ボタンに名称を表示する
                var text = buttonInstance.transform.Find("Text").GetComponent<Text>();
                text.text = info.name;

                teleportInfoList.Add(info);

                no++;
            }
        }

        // テレポートボタンが押された時のイベント
        public void OnClickSelectTeleporterInstantlyButton(int no)
        {
            // The index is the one bound in FindTeleporter; an index outside the current list
            // throws ArgumentOutOfRangeException.
            TeleporterInfo info = teleportInfoList[no];

            // 即テレポートする
            TeleportInstantly(info.position, info.rotation);
        }

        // 移動ボタンが押された時のイベント
        public void OnClickSelectTeleporterNaviMeshButton(int no)
        {
            TeleporterInfo info = teleportInfoList[no];

            // プレイヤー移動を開始する
            TeleportNaviMesh(info.name, info.position);
        }

        // 即テレポートする
        public void TeleportInstantly(Vector3 pos, Quaternion rot)
        {
            // Also called from UIManager for favourites, so it takes a raw pose rather than a list
            // index.
            AvatarController.Instance.ChangeTeleportPosition(pos);
            AvatarController.Instance.ChangeTeleportRotation(rot);
        }

        // 移動指定したロケーションへ移動する
        public void TeleportNaviMesh(string name, Vector3 pos)
        {
            AvatarController.Instance.StartPlayerNavMesh(name, pos);
        }

        // ロケーション情報を破壊する
        public void ClearTeleporterInfo()
        {
            // 全ての情報を破壊する
            foreach (TeleporterInfo info in teleportInfoList)
            {
                // ボタンのイベントハンドラを消去する
                info.instantlyButton.onClick.RemoveAllListeners();
                // Listeners come off before Destroy, which waits until the end of the frame, so
                // the old buttons cannot index the emptied list in between.
                info.naviMeshButton.onClick.RemoveAllListeners();

                // GameObjectを破壊する
                Destroy(info.gameObject);
            }

            // リストを空にする
            teleportInfoList.Clear();
        }
    }

}
