/*
 * Holds panorama photo textures and video clips in static lists, each with a current index that
 * starts at -1. The Set methods clear the old list object in place, so any other holder of it sees
 * it empty, then adopt the caller's list. SetPhotoList resets the photo index to 0, while
 * SetVideoList leaves the video index unchanged. The index setters do no range check. The
 * Get-current methods index the list directly, so the index must lie within the list's bounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public static class PanoramaManager
{
    private static List<Texture2D> photoTextureList = new List<Texture2D>();

    private static List<VideoClip> videoClipList = new List<VideoClip>();
    private static int photoNo = -1;
    private static int videoNo = -1;

    public static List<Texture2D> GetPhotoList()
    {
        return photoTextureList;
    }

    public static List<VideoClip> GetVideoList()
    {
        return videoClipList;
    }

    public static void SetPhotoList(List<Texture2D> list)
    {
        ClearPhotoList();
        photoTextureList = list;
        photoNo = 0;
    }

    public static void SetVideoList(List<VideoClip> list)
    {
        ClearVideoList();
        videoClipList = list;
    }

    public static void AddPhotoList(Texture2D texture)
    {
       photoTextureList.Add(texture);
    }

    public static void AddVideoList(VideoClip clip)
    {
        videoClipList.Add(clip);
    }
    
    public static void ClearPhotoList()
    {
        photoTextureList.Clear();
    }

    public static void ClearVideoList()
    {
        videoClipList.Clear();
    }

    public static Texture2D GetCurrentPhoto()
    {
        return photoTextureList[photoNo];
    }
    
    public static VideoClip GetCurrentVideo()
    {
        return videoClipList[videoNo];
    }

    public static int GetCurrentPhotoNo()
    {
        return photoNo;
    }

    public static void SetCurrentPhotoNo(int no)
    {
        photoNo = no;
    }

    public static int GetCurrentVideoNo()
    {
        return videoNo;
    }

    public static void SetCurrentVideoNo(int no)
    {
        videoNo = no;
    }
}
