using System.IO;
using UnityEditor;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Static helper whose entry point takes a texture plus optional log, title and name settings.
/// </summary>
public static class VallanixTextureEditorUtilities {
    /// <summary>
    /// Asks where to save through the editor's save panel and writes the texture there as PNG; a
    /// cancelled panel saves nothing.
    /// </summary>
    public static void SaveTextureAsPng(Texture2D texture, bool useLogs = false, string title = "Save Texture As Png", string defaultName = "DefaultTextureName", bool showMessageOnSuccess = false)
    {
        string path = EditorUtility.SaveFilePanel(title, "", defaultName, "png");
        if (string.IsNullOrEmpty(path))
        {
            if (useLogs) Debug.Log("Saving texture cancelled");
            return;
        }

        File.WriteAllBytes(path, texture.EncodeToPNG());
        if (useLogs) Debug.Log("Texture " + texture.width + "x" + texture.height + " saved to " + path);
        if (showMessageOnSuccess) EditorUtility.DisplayDialog(title, "Saved to " + path, "OK");
    }
}
