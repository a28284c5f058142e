/*
 * Turns MassiveClouds on when the loaded scene contains at least one WorldCloud, and off
 * otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TorraRex
{
    public class WorldCloudManager : SingletonMonoBehaviour<WorldCloudManager>
    {
        //ワールドにあるWorldCloudを検知して、クラウドオブジェクトをオンオフする
        public void FindWorldCloud()
        {
            WorldCloud[] clouds = FindObjectsOfType<WorldCloud>();
            Debug.Log(clouds.Length+"個の WorldCloud が見つかりました");
            // A single WorldCloud is enough to turn clouds on. A scene with none always turns them
            // off.
            if (clouds.Length >= 1)
            {
                //雲をオンにする
                MassiveCloudsController.Instance.MassiveCloudsON();
            }
            else
            {
                //雲をオフにする
                MassiveCloudsController.Instance.MassiveCloudsOFF();
            }
        }
    }
}
