// Stand-in for Unity's XR settings and XR Plug-in Management: a loader that starts a stand-in device (no headset output).
using System.Collections;

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool isDeviceActive { get; internal set; }
    }
}

namespace UnityEngine.XR.Management
{
    public class XRLoader
    {
        public string name => "StandInXRLoader";
    }

    public class XRGeneralSettings
    {
        public static XRGeneralSettings Instance { get; } = new XRGeneralSettings();

        public XRManagerSettings Manager { get; } = new XRManagerSettings();
    }

    /// InitializeLoader takes a frame and then has an active loader; StartSubsystems turns the device on.
    public sealed class XRManagerSettings
    {
        public XRLoader activeLoader { get; private set; }

        public bool isInitializationComplete { get; private set; }

        public IEnumerator InitializeLoader()
        {
            if (activeLoader != null)
            {
                yield break;
            }
            yield return null;
            activeLoader = new XRLoader();
            isInitializationComplete = true;
        }

        public void StartSubsystems() => XRSettings.isDeviceActive = activeLoader != null;

        public void StopSubsystems() => XRSettings.isDeviceActive = false;

        public void DeinitializeLoader()
        {
            StopSubsystems();
            activeLoader = null;
            isInitializationComplete = false;
        }
    }
}
