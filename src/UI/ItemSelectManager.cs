/*
 * Loads the list shown on the item-select screen whenever this component is enabled. OnEnable
 * subscribes to CommunicationManager's item-list event and then requests the list. The handler
 * stores the data and the image infos built from it in static fields, then shows page 1.
 */
using TorraRex.Img;
using System;
using System.Collections.Generic;
using UnityEngine;
using static UnityEngine.RectTransform;

namespace TorraRex.UI
{
    public class ItemSelectManager : MonoBehaviour
    {
        public static Action<int> OnSelectItemEventHandler;

        public static List<ImageInfo> imageInfos = new List<ImageInfo>();

        public static IImageinfo Data;

        private void OnEnable()
        {
            // Subscribing before the request means a reply raised during GetItemList still reaches
            // the handler.
            CommunicationManager.OnRecieveItemListEventHandler += OnRecieveItemListAsync;
            CommunicationManager.Instance.GetItemList();
        }
        private void OnDisable()
        {
            CommunicationManager.OnRecieveItemListEventHandler -= OnRecieveItemListAsync;
        }

        public async void OnRecieveItemListAsync(IImageinfo data)
        {
            // Set before the await, so Data holds the newest list while its images still load.
            Data = data;
            imageInfos = await ImageManager.GetImageInfosRawImage(data);
            WindowController.ItemSelectPageChange(imageInfos, 1);
        }
    }
}
