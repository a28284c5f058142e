/*
 * Finds every VideoPanel in the scene and puts a new instance of the video player prefab under
 * each one as a child. FindVideoPanel rebuilds videoPanelList on each call, and each call adds
 * another player under every panel found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TorraRex
{
    // 動画パネル用のマネージャークラス
    public class VideoPanelManager : SingletonMonoBehaviour<VideoPanelManager>
    {
        [SerializeField]
        private GameObject videoPlayer; // ビデオプレイヤープレハブ

        private List<VideoPanel> videoPanelList; // ビデオプレイヤーリスト

        // Start is called before the first frame update
        void Start()
        {
            // ビデオプレイヤーリストを初期化する
            videoPanelList = new List<VideoPanel>();
        }

        // シーン内のビデオプレイヤーオブジェクトを集める
        public void FindVideoPanel()
        {
            // ビデオプレイヤーリストを初期化する
            videoPanelList.Clear();

            // シーン内のビデオパネルオブジェクトを取得する
            VideoPanel[] panels = FindObjectsOfType<VideoPanel>();

            // 見つかったオブジェクトを設定する
            foreach (VideoPanel panel in panels)
            {
                videoPanelList.Add(panel);

                // ビデオプレイヤーを複製して設定する
                GameObject player = Instantiate(videoPlayer);
                player.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
                // worldPositionStays false keeps the zero as a local position, so the player sits
                // at the panel's origin.
                player.transform.SetParent(panel.transform, false);
            }
        }
    }
}
