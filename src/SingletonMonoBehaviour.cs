using UnityEngine;

/// <summary>
/// Base of the managers: gives the one live component of type T.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T live;

    public static T Instance
    {
        get
        {
            // A destroyed component compares equal to null, so a new scene's copy is found again.
            if (live == null)
            {
                live = FindObjectOfType<T>();
            }
            return live;
        }
    }
}
