/*
 * Keeps static vertex, normal and UV offset counters, each starting at zero, plus an export folder
 * name.
 */
using UnityEngine;

public class EditorObjExporter : ScriptableObject
{
    private static int vertexOffset = 0;
    private static int normalOffset = 0;
    private static int uvOffset = 0;

    private static string targetFolder = "ExportedObj";
}
