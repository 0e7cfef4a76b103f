// Plain stand-in for the editor's UnityEditor.EditorUtility: the save panel answers with a file in the
// folder POTTERY_EDITOR_SAVE_DIR names (unset: the panel is cancelled and gives ""); dialogs are logged.
using System;
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public static class EditorUtility
    {
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            var dir = Environment.GetEnvironmentVariable("POTTERY_EDITOR_SAVE_DIR");
            if (string.IsNullOrEmpty(dir)) { Debug.Log("EditorUtility: \"" + title + "\" cancelled (POTTERY_EDITOR_SAVE_DIR unset)"); return ""; }
            return Path.GetFullPath(Path.Combine(dir, defaultName + "." + extension));
        }

        public static bool DisplayDialog(string title, string message, string ok)
        {
            Debug.Log("EditorUtility dialog \"" + title + "\": " + message + " [" + ok + "]");
            return true;
        }
    }
}
