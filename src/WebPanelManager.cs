/*
 * Attaches a video player object to each WebPanel in the loaded world. FindWebPanel rebuilds the
 * panel list from the scene and instantiates one webPlayer copy as a child of each panel. Start
 * must run first, because the list is created there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorraRex
{
    public class WebPanelManager : SingletonMonoBehaviour<WebPanelManager>
    {
        //現在ワールドにあるWebPanel
        private List<WebPanel> webPanelList;

        //webPlayer
        [SerializeField]
        private GameObject webPlayer;

        void Start()
        {
            webPanelList = new List<WebPanel>();
        }

        //現在ワールドにあるWebPanelを検索し、あったらwebPanelListに格納
        public void FindWebPanel()
        {
            webPanelList.Clear();
            foreach (WebPanel panel in FindObjectsOfType<WebPanel>())
            {
                webPanelList.Add(panel);
                GameObject newWebPlayer = Instantiate(webPlayer);
                newWebPlayer.transform.position = new Vector3(0, 0, 0);
                // With worldPositionStays false, the root-level local position of (0,0,0) is kept,
                // so the player sits at the panel's origin.
                newWebPlayer.transform.SetParent(panel.transform, false);
            }
        }
    }
}
