using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Static helper whose entry point takes a texture plus optional log, title and name settings.
/// </summary>
public static class VallanixTextureEditorUtilities {
    public static void SaveTextureAsPng(Texture2D texture, bool useLogs = false, string title = "Save Texture As Png", string defaultName = "DefaultTextureName", bool showMessageOnSuccess = false)
    {
    }
}
