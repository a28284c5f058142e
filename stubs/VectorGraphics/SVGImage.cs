// Stand-in for Unity Vector Graphics' SVGImage (global namespace here, as the client names it): a UI graphic keeping its sprite.
using UnityEngine;
using UnityEngine.UI;

public class SVGImage : MaskableGraphic
{
    public Sprite sprite { get; set; }
}
