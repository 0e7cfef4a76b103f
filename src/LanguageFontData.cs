/*
 * Serializable pair of a TextMeshPro font asset and the material to use with it.
 */
using UnityEngine;
using TMPro;

[System.Serializable]
public class LanguageFontData
{
    public TMP_FontAsset FontAsset;
    public Material Material;
}
