/*
 * Turns a clouds renderer feature on or off through one serialized reference; enabling and
 * disabling this component both switch it off, so only MassiveCloudsON turns it on.
 */
using UnityEngine;

namespace TorraRex
{
    public class MassiveCloudsController : SingletonMonoBehaviour<MassiveCloudsController>
    {
        [SerializeField]
        MassiveCloudsUniversalRPScriptableRendererFeature feature;

        void OnEnable()
        {
            MassiveCloudsOFF();
        }

        void OnDisable()
        {
            MassiveCloudsOFF();
        }

        public void MassiveCloudsON()
        {
            feature.SetActive(true);
        }
        public void MassiveCloudsOFF()
        {
            feature.SetActive(false);
        }
    }
}
