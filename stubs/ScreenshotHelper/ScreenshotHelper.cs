// Stand-in for SWAN DEV's Screenshot Helper: captures hand a Texture2D of the requested (or screen) size to the callback
// on the loop thread a frame later; the stand-in renders nothing, so the image is blank.
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class ScreenshotHelper : MonoBehaviour
{
    public static void iCaptureScreen(Action<Texture2D> onCaptured) => Capture(0, 0, onCaptured);

    public static void iCaptureWithCamera(Camera camera, Action<Texture2D> onCaptured, int width = 0, int height = 0) => Capture(width, height, onCaptured);

    static void Capture(int width, int height, Action<Texture2D> onCaptured) => PlayerLoopHelper.NextFrame(() =>
        onCaptured?.Invoke(new Texture2D(width > 0 ? width : Screen.width, height > 0 ? height : Screen.height)));
}
