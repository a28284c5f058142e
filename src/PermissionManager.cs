/*
 * Starts a microphone-permission coroutine by name, which waits one frame and ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Android;

public class PermissionManager : MonoBehaviour
{
    public void GetMicrophonePermission()
    {
        StartCoroutine("RequestUserMicrophonePermission");
    }

    public IEnumerator RequestUserMicrophonePermission()
    {
        yield return null;
    }

}
