/*
 * Keeps a shared static list of avatar images for the avatar selection page. Each time the object
 * is enabled it requests the avatar list from the server. While enabled, every reply is converted
 * to image infos, stored in the static list and shown starting from page 1.
 */
using Newtonsoft.Json;
using TorraRex;
using TorraRex.Img;
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;


public class AvatarSelectManager : MonoBehaviour
{
    public static List<ImageInfo> imageInfos = new List<ImageInfo>();
    public static IImageinfo Data;

    private void OnEnable()
    {
        CommunicationManager.Instance.GetAvatarList();
        CommunicationManager.OnRecieveAvatarListEventHandler += OnCompleteGetAvatarListAsync;
    }

    private void OnDisable()
    {
        // Unsubscribing here means replies that arrive while the object is disabled no longer
        // rebuild the page.
        CommunicationManager.OnRecieveAvatarListEventHandler -= OnCompleteGetAvatarListAsync;
    }

    public async void OnCompleteGetAvatarListAsync(List<AvatarModelInfo> data)
    {
        imageInfos = await ImageManager.GetImageInfosRawImage(new AvatarListStatusModel(){list = data});
        TorraRex.UI.WindowController.AvatarSelectPageChange(imageInfos,1);
    }
}
