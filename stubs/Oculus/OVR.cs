// Stand-in for the Oculus Integration's OVRInput / OVRManager: the left controller is the console's axes and buttons
// (`axis LThumbstickX 1`, `axis LThumbstickY 1`, `button Y`, `button X`, `button LIndexTrigger`).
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

    public static Vector2 Get(RawAxis2D rawMask) => new Vector2(Input.GetAxis(rawMask + "X"), Input.GetAxis(rawMask + "Y"));

    public static bool GetDown(RawButton rawMask) => Input.GetButtonDown(rawMask.ToString());
}

/// The scene's OVRManager (set in Awake); when the scene has none, one is made on first use.
public class OVRManager : MonoBehaviour
{
    static OVRManager current;

    public bool useRecommendedMSAALevel = true;

    public static OVRManager instance => current ? current : current = new GameObject("OVRManager").AddComponent<OVRManager>();

    void Awake() => current = this;
}
