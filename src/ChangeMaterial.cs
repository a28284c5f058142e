/*
 * Every frame writes two blended colours into the assigned material: the base colour to _Color and
 * the emission colour to _EmissionColor. Each is interpolated between its start and end colour by
 * its own 0–1 slider.
 */
using System;
using UnityEngine;

public class ChangeMaterial : MonoBehaviour
{

    public Material Material;
    public Color StartBaseColor;
    public Color EndBaseColor;
    /// <summary>
    /// HDR picker without alpha, so emission colours can go above 1.
    /// </summary>
    [ColorUsage(false, true)]
    public Color StartEmissionColor;
    [ColorUsage(false, true)]
    public Color EndEmissionColor;

    [Range(0, 1)] public float BaseChange;
    [Range(0, 1)] public float EmissionChange;

    void Update()
    {
        Material.SetColor("_Color", Color.Lerp(StartBaseColor, EndBaseColor, BaseChange));
        Material.SetColor("_EmissionColor", Color.Lerp(StartEmissionColor, EndEmissionColor, EmissionChange));
    }
}
