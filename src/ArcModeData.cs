/*
 * Plain serializable data with no behaviour, so Unity can store and edit its three fields.
 */
using LitJson;
using UnityEngine;

[System.Serializable]
public class ArcModeData
{
    public int ArcCount;
    public bool Synced;
    public float RotationSpeed;
}
