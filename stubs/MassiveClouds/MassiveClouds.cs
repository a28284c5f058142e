// Stand-in for Massive Clouds' URP renderer feature: keeps its active flag (in ScriptableRendererFeature) and logs it; draws nothing.
public class MassiveCloudsUniversalRPScriptableRendererFeature : UnityEngine.Rendering.Universal.ScriptableRendererFeature
{
    public new void SetActive(bool active)
    {
        base.SetActive(active);
        UnityEngine.Debug.Log("MassiveClouds active " + active);
    }
}
