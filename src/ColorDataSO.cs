/*
 * Palette asset holding one ColorData, with three actions that go through the scene's
 * ColorRuntimeManager and log an error when none is found.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ColorDataSO", menuName = "Belvaren/Colors/ColorDataSO")]
public class ColorDataSO : ScriptableObject
{
    public ColorData ColorData = new ColorData();

    /// <summary>
    /// Rebuilds ColorData from live scene objects, so only the background, the two main textures
    /// and three flat colors are filled.
    /// </summary>
    public void CacheColorsFromScene()
    {
        var cm = ColorRuntimeManager.Instance;

        if (cm != null)
        {
            cm.CacheColorsToColorDataSO(this, true);
        }
        else
        {
            Debug.LogError("Color manager is null! Maybe enter play mode?");
        }
    }

    public void CacheColorsFromCurrentColorData()
    {
        var cm = ColorRuntimeManager.Instance;

        if (cm != null)
        {
            cm.CacheColorsToColorDataSO(this, false);
        }
        else
        {
            Debug.LogError("Color manager is null! Maybe enter play mode?");
        }
    }

    public void SetColorsToColorManagerCurrentColorData()
    {
        var cm = ColorRuntimeManager.Instance;

        if (cm != null)
        {
            // Copied first so the manager works on its own ColorData object, then pushed to the
            // scene.
            cm.CurrentColorData = this.ColorData.Copy();
            cm.SetCurrentColorDataToScene();
        }
        else
        {
            Debug.LogError("Color manager is null! Maybe enter play mode?");
        }
    }
}
