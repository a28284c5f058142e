/*
 * Recolours the toggle's child named Text whenever the toggle's value changes. It turns white when
 * checked and takes the inspector colour when unchecked.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class TextWhite : MonoBehaviour
{
    public Color color;
    void Start()
    {
        //チェックが変わったとき
        Toggle toggle = GetComponent<Toggle>();
        toggle.OnValueChangedAsObservable()
            .Subscribe(_ =>
            {
                // The Text child is looked up again on every change and must exist under that
                // exact name.
                Text text = toggle.gameObject.transform.Find("Text").GetComponent<Text>();
                if (toggle.isOn)
                {
                    text.color = Color.white;
                }
                else
                {
                    text.color = color;
                }
            });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
