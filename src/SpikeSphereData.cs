using System;
using UnityEngine;

// used for storing data in the PuzzlePieceTypeEnum.SpikeSphere piece, each SpikeSphere will have an instance of this.
[Serializable]
public class SpikeSphereData {
    [Header("See SphereRotationSpeedList on SpikeSphereController")]
    public int RotationSpeedIndex; // Im defining this int index in the speed array in the editor in the SpikeSphereController
    /// <summary>
    /// New instances default to one sphere with Synced on.
    /// </summary>
    public int SphereCount = 1;
    public bool Synced = true;
}
