/*
 * Test buttons that call SendChrCmpAvatar for the current world id. The start button passes 1 and
 * the stop button passes 0.
 */
using UnityEngine;

namespace TorraRex
{
    public class CTest : MonoBehaviour
    {
        public void OnClickCStartButton()
        {
            //使用者のAVATARに対してCMPを実行
            CommunicationManager.Instance.SendChrCmpAvatar(WorldManager.GetCurrentWorldId(), 1);
        }
        public void OnClickCStopButton()
        {
            //使用者のAVATARに対してCMP破棄
            CommunicationManager.Instance.SendChrCmpAvatar(WorldManager.GetCurrentWorldId(), 0);
        }
    }
}
