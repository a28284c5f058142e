/*
 * Loads the world list for the world-select screen whenever this component is enabled. OnEnable
 * requests the list from CommunicationManager and subscribes to its completion event. The handler
 * stores the data and the image infos built from it in static fields, then shows page 1 with the
 * current world id.
 */
using TorraRex.Img;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorraRex.UI
{
    public class WorldSelectManager : MonoBehaviour
    {
        public static Action<int> OnSelectWorldEventHandler;

        public static List<ImageInfo> imageInfos = new List<ImageInfo>();

        public static IImageinfo Data;

        private void OnEnable()
        {
            CommunicationManager.Instance.GetWorldList();
            CommunicationManager.OnCompleteGetWorldListEventHandler += OnCompleteGetWorldListAsync;
        }
        private void OnDisable()
        {
            CommunicationManager.OnCompleteGetWorldListEventHandler -= OnCompleteGetWorldListAsync;
        }

        public async void OnCompleteGetWorldListAsync(IImageinfo data)
        {
            // Set before the await, so Data holds the newest list while its images load.
            Data = data;
            imageInfos = await ImageManager.GetImageInfosRawImage(data);
            // The current world id is passed along with page 1 to the page change.
            WindowController.WorldSelectPageChange(imageInfos, 1, WorldManager.GetCurrentWorldId());
        }
    }
}
