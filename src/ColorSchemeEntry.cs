/*
 * Holds an array of target material names and an array of colors.
 */
using UnityEngine;

public class ColorSchemeEntry
{
    public string[] TargetMaterials;
    public Color32[] Colors;
}
