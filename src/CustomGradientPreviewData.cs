/*
 * Holds a gradient preview prefab and its spacing in an asset that Instance loads from Resources
 * once and caches; Unload releases it so the next access loads it again.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Vallanix/Gradients/CustomGradientPreviewData", fileName = "CustomGradientPreviewData")]
public class CustomGradientPreviewData : ScriptableObject
{
    static CustomGradientPreviewData _instance;

    public static CustomGradientPreviewData Instance
    {
        get 
        { 
            if (_instance == null)
            {
                // Stays null if no such asset is found or it is another type, so loading is
                // retried on each access.
                _instance = Resources.Load("CustomGradientPreviewData") as CustomGradientPreviewData;
            }
            
            return _instance; 
        }
        
    }

    public static void Unload()
    {
        Resources.UnloadAsset(_instance);
        _instance = null;
    }

    public GameObject GradientPreviewPrefab;

    public Vector2 Spacing = Vector2.one * 1.5f;
}
