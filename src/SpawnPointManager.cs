/*
 * Collects the SpawnPoint objects in the loaded scene and serves the pose of the first one stored.
 * FindSpawnPoint appends one SpawnPointInfo per object, numbered in the order FindObjectsOfType
 * returns them, which Unity does not define. It does not clear the list first, so
 * ClearSpawnPointInfo has to run before a second search or the earlier entries stay at the front.
 * GetSpawnPointPosition and GetSpawnPointRotation read entry 0 alone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorraRex
{
    public class SpawnPointManager : SingletonMonoBehaviour<SpawnPointManager>
    {
        private List<SpawnPointInfo> spawnPointInfoList; // スポーンポイントリスト

        // Start is called before the first frame update
        void Start()
        {
            // スポーンポイントリストを初期化する
            spawnPointInfoList = new List<SpawnPointInfo>();
        }

        // スポーンポイントを検索して保存する
        public void FindSpawnPoint()
        {
            // Gives each entry its position in the list: the first object returned gets 0, the
            // next 1, and so on.
            int no = 0;

            // scene内のスポーンポイントオブジェクトを取得する
            SpawnPoint[] spawnPoints = FindObjectsOfType<SpawnPoint>();

            Debug.Log(spawnPoints.Length + "個の SpawnPoint が見つかりました");

            // 見つかったスポーンポイントから位置と回転を取得して情報を保存する
            foreach (SpawnPoint spawnpoint in spawnPoints)
            {
                SpawnPointInfo info = new SpawnPointInfo();

                info.no = no;
                // Position and rotation are struct values copied at search time, so moving a spawn
                // point afterwards does not change the stored pose.
                info.position = spawnpoint.GetSpawnPointPosition();
                info.rotation = spawnpoint.GetSpawnPointRotation();
                info.spawnpoint = spawnpoint;

                spawnPointInfoList.Add(info);

                no++;
            }
        }

        // 現在のスポーンポイント情報を破壊する
        public void ClearSpawnPointInfo()
        {
            // 全ての情報を破壊する
            foreach (SpawnPointInfo info in spawnPointInfoList)
            {
                // GameObjectを破壊する
                Destroy(info.gameObject);
            }

            // リストを空にする
            spawnPointInfoList.Clear();
        }

        // スポーンポイントの座標を返す
        public Vector3 GetSpawnPointPosition()
        {
            Vector3 position;

            // リストから先頭の座標情報を返す
            if (spawnPointInfoList.Count > 0)
            {
                // With no spawn points stored, both getters fall back to the world origin and the
                // identity rotation instead of throwing.
                position = spawnPointInfoList[0].position;
            }
            else
            {
                position = new Vector3(0.0f, 0.0f, 0.0f);
            }

            return position;
        }

        // スポーンポイントの回転を返す
        public Quaternion GetSpawnPointRotation()
        {
            Quaternion rotation;

            // リストから先頭の回転情報を返す
            if (spawnPointInfoList.Count > 0)
            {
                rotation = spawnPointInfoList[0].rotation;
            }
            else
            {
                rotation = Quaternion.identity;
            }

            return rotation;
        }
    }

}
