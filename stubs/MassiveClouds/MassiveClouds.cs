// Stand-in for Massive Clouds' URP renderer feature: keeps its active flag (in ScriptableRendererFeature); draws nothing.
public class MassiveCloudsUniversalRPScriptableRendererFeature : UnityEngine.Rendering.Universal.ScriptableRendererFeature
{
}
