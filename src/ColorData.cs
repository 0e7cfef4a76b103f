/*
 * Serializable palette for one theme: gradients, their textures and flat colors, which ColorDataSO
 * stores and ColorRuntimeManager copies into CurrentColorData before applying it to the scene.
 */
using UnityEngine;

[System.Serializable]
public class ColorData
{
    public Gradient BackgroundGradient;
    public Texture2D PotteryTexture;
    public Texture2D PotteryWheelTexture;
    public Color ParticleColor = Color.white;
    public Color PickColor = Color.white;
    public Color FrontPotColor = Color.white;

    /// <summary>
    /// ColorRuntimeManager uses a set Generated texture as is, and builds one from the gradient
    /// above it when it is null.
    /// </summary>
    [Header("Generated")]
    public Gradient PotteryGradient;
    public Texture2D PotteryGradientTexture;

    [Space(10)]
    public Gradient PotteryWheelGradient;
    public Texture2D PotteryWheelGradientTexture;

    [Space(10)]
    [Header("Unused")]
    public Gradient PotteryWallGradient;

    /// <summary>
    /// Gradients go through Clone, while textures stay shared references and colors, being structs,
    /// are copied by value.
    /// </summary>
    public ColorData Copy()
    {
        return new ColorData()
        {
            BackgroundGradient = BackgroundGradient.Clone(),
            PotteryTexture = PotteryTexture,
            PotteryWheelTexture = PotteryWheelTexture,
            ParticleColor = ParticleColor,
            PickColor = PickColor,
            FrontPotColor = FrontPotColor,
            PotteryGradient = PotteryGradient.Clone(),
            PotteryGradientTexture = PotteryGradientTexture,
            PotteryWheelGradient = PotteryWheelGradient.Clone(),
            PotteryWheelGradientTexture = PotteryWheelGradientTexture,
            PotteryWallGradient = PotteryWallGradient.Clone(),
        };
    }
}
