/*
 * Watches the attached slider's value on every frame and passes on values of 1 or more to a
 * subscriber, which returns without doing anything.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
namespace TorraRex
{
    /// <summary>
    ///  サムネイルのプログレスバー。
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        void Start()
        {
            var slider = GetComponent<Slider>();
            slider
            .ObserveEveryValueChanged(x => x.value)
            .Where(x => x >= 1f)
            .Subscribe(x =>
            {
                return;
            });
        }
    }
}
