/*
 * Editor asset holding a list of gradients, with context-menu actions that export them as one
 * stacked PNG, optionally with a swatch for each color key, reverse or sort them by the result of
 * CustomGradientUtilities.LowestGradientHue, and preview or clear them through
 * CustomGradientLRDisplay.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CustomGradientData", menuName = "Vallanix/Gradients/CustomGradientData")]
public class CustomGradientData : ScriptableObject
{
    public List<Gradient> Gradients = new List<Gradient>();

    [Header("Color Samples")]
    public bool ExportColorsRightFromTextures;

    public int TextureWidth = 512;
    public int TextureHeightPerGradient = 32;
    public int TexturePaddingBetweenGradients = 8;

    [ContextMenu("Save Gradients As Texture")]
    public void SaveGradientsAsTexture()
    {
        if (Gradients.Count == 0)
            return;

        int tWidth = TextureWidth;

        if (ExportColorsRightFromTextures)
        {
            // Room for eight swatches, each TextureHeightPerGradient wide after a padding gap;
            // with 32 and 8 that adds 320 pixels. Unity gradients hold at most eight color keys.
            int swatchAreaWidth = 8 * (TextureHeightPerGradient + TexturePaddingBetweenGradients);
            tWidth += swatchAreaWidth;
        }

        // Padding sits only between bands, so one gap is removed: three gradients of 32 with
        // padding 8 give 3 * 40 - 8 = 112 rows.
        int tHeight = Gradients.Count * (TextureHeightPerGradient + TexturePaddingBetweenGradients) - TexturePaddingBetweenGradients;

        // The last argument marks the texture linear, so its values are not treated as sRGB.
        var tex = new Texture2D(tWidth, tHeight, TextureFormat.RGB24, false, true);

        var pixels = new Color[tWidth * tHeight];

        for (int gIndex = 0; gIndex < Gradients.Count; gIndex++)
        {
            var currentGradient = Gradients[gIndex];

            // Start row of this band; SetPixels fills from the bottom, so gradient 0 is the bottom
            // band.
            int heightIndex = gIndex * (TextureHeightPerGradient + TexturePaddingBetweenGradients);
            // The top band gets no padding, which would run past tHeight.
            bool hasPaddingAbove = gIndex < Gradients.Count - 1;

            for (int widthIndex = 0; widthIndex < TextureWidth; widthIndex++)
            {
                // The first column evaluates at 0 and column TextureWidth - 1 at 1.
                Color pixColor = currentGradient.Evaluate((float)widthIndex / (TextureWidth - 1));

                for (int gradientHeightIndex = 0; gradientHeightIndex < TextureHeightPerGradient; gradientHeightIndex++)
                {
                    pixels[widthIndex + (heightIndex + gradientHeightIndex) * tWidth] = pixColor;
                }

                if (hasPaddingAbove)
                {
                    for (int paddingOffset = 0; paddingOffset < TexturePaddingBetweenGradients; paddingOffset++)
                    {
                        pixels[widthIndex + (heightIndex + TextureHeightPerGradient + paddingOffset) * tWidth] = Color.black;
                    }
                }
            }

            if (ExportColorsRightFromTextures)
            {
                // Clears the swatch area across the band rows; padding rows there stay at the
                // array default of zero, which RGB24 stores as black.
                for (int prepareColorSampleIndex = TextureWidth; prepareColorSampleIndex < tWidth; prepareColorSampleIndex++)
                {
                    for (int gradientHeightIndex = 0; gradientHeightIndex < TextureHeightPerGradient; gradientHeightIndex++)
                    {
                        pixels[prepareColorSampleIndex + (heightIndex + gradientHeightIndex) * tWidth] = Color.black;
                    }
                }

                var keys = currentGradient.colorKeys;

                for (int sampleIndex = 0; sampleIndex < keys.Length; sampleIndex++)
                {
                    Color sampleRGB = keys[sampleIndex].color;

                    // Each swatch follows a padding gap: with width 512, height 32 and padding 8,
                    // key 0 covers columns 520 to 551 and key 1 starts at 560, and an eighth key
                    // ends exactly at tWidth.
                    int swIndex = TextureWidth + sampleIndex * TextureHeightPerGradient + (sampleIndex + 1) * TexturePaddingBetweenGradients;

                    for (int swWidthIndex = swIndex; swWidthIndex < swIndex + TextureHeightPerGradient; swWidthIndex++)
                    {
                        for (int gradientHeightIndex = 0; gradientHeightIndex < TextureHeightPerGradient; gradientHeightIndex++)
                        {
                            pixels[swWidthIndex + (heightIndex + gradientHeightIndex) * tWidth] = sampleRGB;
                        }
                    }
                }
            }
        }

        tex.SetPixels(pixels);
        tex.Apply();

        VallanixTextureEditorUtilities.SaveTextureAsPng(tex, true, "Save Gradient Texture As Png", "GradientTexture", false);

        // Destroy is only valid in play mode, so the editor path uses DestroyImmediate.
        if (Application.isPlaying)
            Destroy(tex);
        else
            DestroyImmediate(tex);

        tex = null;
    }

    [ContextMenu("Reverse Gradients To Lower Hue")]
    public void ReverseGradientsToLowerHue()
    {
        int c = Gradients.Count;
        for (int index = 0; index < c; index++)
        {
            // Only gradients with a negative LowestGradientHue result are reversed; the rest stay
            // as they are.
            if (CustomGradientUtilities.LowestGradientHue(Gradients[index]) < 0)
            {
                CustomGradientUtilities.Reverse(Gradients[index]);
            }
        }
    }

    [ContextMenu("Reverse Gradients To Higher Hue")]
    public void ReverseGradientsToHigherHue()
    {
        int c = Gradients.Count;
        for (int index = 0; index < c; index++)
        {
            // Zero and above means the lower hue is at the start.
            if (CustomGradientUtilities.LowestGradientHue(Gradients[index]) >= 0)
            {
                CustomGradientUtilities.Reverse(Gradients[index]);
            }
        }
    }

    [ContextMenu("Sort Gradients By Lowest Hue")]
    public void SortGradientsByLowestHue()
    {
        // Ascending by LowestGradientHue; List.Sort is not stable, so gradients with equal values
        // may change order, and the hue is recomputed for every comparison.
        Gradients.Sort((a, b) =>
       {
           return CustomGradientUtilities.LowestGradientHue(a).CompareTo(CustomGradientUtilities.LowestGradientHue(b));
       });
    }

    [ContextMenu("Sort Gradients By Highest Hue")]
    public void SortGradientsByHighestHue()
    {
        // Uses the same LowestGradientHue value with the operands swapped, giving descending
        // order.
        Gradients.Sort((a, b) =>
        {
            return CustomGradientUtilities.LowestGradientHue(b).CompareTo(CustomGradientUtilities.LowestGradientHue(a));
        });
    }

    [ContextMenu("Preview Gradients In Scene")]
    public void PreviewGradientsInScene()
    {
        CustomGradientLRDisplay.Instance.PreviewGradientsInScene(Gradients);
    }

    [ContextMenu("Clear Preview")]
    public void ClearPreview()
    {
        CustomGradientLRDisplay.Instance.ClearPreview();
    }
}
