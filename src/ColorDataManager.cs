/*
 * Project-wide asset that picks a palette asset for a level index and turns a gradient into a
 * vertical strip texture; ColorRuntimeManager calls both when levels change or a baked texture is
 * missing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(fileName = "ColorDataManager", menuName = "Belvaren/Colors/ColorDataManager")]
public class ColorDataManager : ScriptableObject
{
    private static ColorDataManager _instance;
    public static ColorDataManager Instance
    {
        get
        {
            // Loaded lazily from a Resources asset named ColorDataManager; it stays null when none
            // exists, so each access retries the load.
            if (_instance == null)
            {
                _instance = Resources.Load<ColorDataManager>("ColorDataManager");
            }

            return _instance;
        }
    }

    public List<ColorDataSO> ColorDataSOList = new List<ColorDataSO>();
    public ColorDataSO ColorDataSOForBonusLevel;

    [Space]
    public int GradientToTextureWidth = 1;
    public int GradientToTextureHeight = 512;
    public string EditDefaultTextureSavePath = "Assets/Belvaren/Textures";

    public ColorDataSO GetColorDataForIndex(int index, bool isBonusLevel)
    {
        if (isBonusLevel)
        {
            return ColorDataSOForBonusLevel;
        }

        // Removes one index for each full BonusLevelMod passed; with mod 5, index 7 becomes 7 - 1
        // = 6, then wraps by the list count.
        index -= index / GameplayManager.Instance.BonusLevelMod;

        return ColorDataSOList[index % ColorDataSOList.Count];
    }

    public Texture2D GenerateTextureFromGradient(Gradient g)
    {
        Texture2D t = new Texture2D(GradientToTextureWidth, GradientToTextureHeight, TextureFormat.RGBA32, false);
        Color[] pixels = new Color[GradientToTextureWidth * GradientToTextureHeight];

        float lastRow = GradientToTextureHeight - 1;

        // Row r samples the gradient at r / (height - 1), so with height 512 row 0 reads 0 and row
        // 511 reads 1; SetPixels fills from the bottom, so the gradient start is the bottom row.
        for (int pHeightIndex = 0; pHeightIndex < GradientToTextureHeight; pHeightIndex++)
        {
            var rgb = g.Evaluate(pHeightIndex / lastRow);

            int index = pHeightIndex * GradientToTextureWidth;

            for (int pWidthIndex = 0; pWidthIndex < GradientToTextureWidth; pWidthIndex++)
            {
                pixels[pWidthIndex + index] = rgb;
            }
        }

        t.SetPixels(pixels);
        // Clamp stops sampling at either end from wrapping into the opposite color.
        t.wrapMode = TextureWrapMode.Clamp;
        t.Apply();

        return t;
    }
}
