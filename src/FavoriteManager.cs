/*
 * Builds the favourites button list from SWFavorite records and answers lookups on those records
 * by list index. SetFavoriteInfo first tears down the previous buttons through ClearFavoriteInfo.
 * It then instantiates one prefab per record, stores it in favoriteInfoList, and wires its name
 * and delete buttons to the static select and delete delegates with that record's index.
 * Subscribers pass the index back to GetFavoritePosition, GetFavoriteRotation or GetFavoriteName,
 * so an index is meaningful only until the next SetFavoriteInfo. Start creates the list, so it
 * must run before either list method is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class FavoriteManager : SingletonMonoBehaviour<FavoriteManager>
    {
        [SerializeField]
        private GameObject favoriteCanvasPrefab; // お気に入り用Canvas
        [SerializeField]
        private GameObject favoriteListView; // お気に入りリスト表示
        /// <summary>
        /// Entry i holds the record, root object and both buttons of the i-th button made by the
        /// last SetFavoriteInfo, so a button's index and its list position always match.
        /// </summary>
        private List<FavoriteInfo> favoriteInfoList; // お気に入りリスト

        /// <summary>
        /// The delegates are invoked directly from the button listeners, so a subscriber must be
        /// attached before any favourite button is clicked.
        /// </summary>
        public static Action<int> OnClickSelectFavoriteButtonEventHandler;
        public static Action<int> OnClickDeleteFavoriteButtonEventHandler;
        public static Action<int> OnClickSaveFavoriteButtonEventHandler;

        // Start is called before the first frame update
        void Start()
        {
            // お気に入りリストを初期化する
            favoriteInfoList = new List<FavoriteInfo>();
        }

        // お気に入りリストを設定する
        public void SetFavoriteInfo(List<SWFavorite> list)
        {
            // Running index that becomes each button's list position; with records A, B, C the
            // buttons report 0, 1 and 2.
            int no = 0;

            // お気に入り情報をクリアする
            ClearFavoriteInfo();

            // お気に入り情報を作成する
            foreach (SWFavorite data in list)
            {
                // お気に入り用のボタンを作る
                GameObject buttonInstance = Instantiate(favoriteCanvasPrefab, favoriteListView.transform, false);

                // Copied into a fresh local on each pass so every listener captures its own value;
                // capturing no itself would make every button report the final count.
                int number = no;

                // 名称用のボタンを取得する
                Button selectButton = buttonInstance.transform.Find("Button - Name").GetComponent<Button>();
                selectButton.onClick.AddListener(delegate () { OnClickSelectFavoriteButtonEventHandler(number); });

                // 消去用のボタンを取得する
                Button deleteButton = buttonInstance.transform.Find("Button - Delete").GetComponent<Button>();
                deleteButton.onClick.AddListener(delegate () { OnClickDeleteFavoriteButtonEventHandler(number); });

                FavoriteInfo info = new FavoriteInfo();

                info.favorite = data;
                info.gameObject = buttonInstance;
                info.selectButton = selectButton;
                info.deleteButton = deleteButton;

                // ボタンにお気に入り名称を表示する
                Text text = selectButton.transform.Find("Text").GetComponent<Text>();
                text.text = data.favorite_name;

                Debug.Log("お気に入り：" + data.favorite_name);

                favoriteInfoList.Add(info);

                no++;
            }
        }

        // 指定したナンバーのお気に入り情報の座標情報を取得する
        public Vector3 GetFavoritePosition(int no)
        {
            // An index outside 0..Count-1 throws ArgumentOutOfRangeException, and so does any call
            // made before SetFavoriteInfo has filled the list.
            float x = favoriteInfoList[no].favorite.x;
            float y = favoriteInfoList[no].favorite.y;
            float z = favoriteInfoList[no].favorite.z;

            return new Vector3(x, y, z);
        }

        // 指定したナンバーのお気に入り情報の回転情報を取得する
        public Quaternion GetFavoriteRotation(int no)
        {
            float rx = favoriteInfoList[no].favorite.rx;
            float ry = favoriteInfoList[no].favorite.ry;
            float rz = favoriteInfoList[no].favorite.rz;

            // The stored angles are Euler degrees, which Quaternion.Euler applies in Z, X, Y
            // order.
            return Quaternion.Euler(rx, ry, rz);
        }

        // 指定したナンバーのお気に入り情報の名称を取得する
        public string GetFavoriteName(int no)
        {
            return favoriteInfoList[no].favorite.favorite_name;
        }

        // お気に入り情報を破壊する
        public void ClearFavoriteInfo()
        {
            // 全ての情報を破壊する
            foreach (FavoriteInfo info in favoriteInfoList)
            {
                // ボタンのイベントハンドラを消去する
                info.selectButton.onClick.RemoveAllListeners();
                // The listeners are removed first because Destroy takes effect only at the end of
                // the frame, and until then the old buttons could still report indexes into the
                // emptied list.
                info.deleteButton.onClick.RemoveAllListeners();

                // GameObjectを破壊する
                Destroy(info.gameObject);
            }

            // リストを空にする
            favoriteInfoList.Clear();
        }
    }

}
