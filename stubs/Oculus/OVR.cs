// Stand-in for the Oculus Integration's OVRInput / OVRManager: no controller is attached here, so inputs read as released.
using UnityEngine;

public static class OVRInput
{
    public enum RawButton
    {
        None = 0,
        X = 0x100,
        Y = 0x200,
        LIndexTrigger = 0x10000000,
    }

    public enum RawAxis2D
    {
        None = 0,
        LThumbstick = 0x01,
    }

    public static Vector2 Get(RawAxis2D rawMask) => Vector2.zero;

    public static bool GetDown(RawButton rawMask) => false;
}

/// The scene's OVRManager (set in Awake); when the scene has none, one is made on first use.
public class OVRManager : MonoBehaviour
{
    static OVRManager current;

    public bool useRecommendedMSAALevel = true;

    public static OVRManager instance => current ? current : current = new GameObject("OVRManager").AddComponent<OVRManager>();

    void Awake() => current = this;
}
