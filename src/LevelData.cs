/*
 * Per-level asset whose only data is the target pottery model.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelData", menuName = "Belvaren/LevelData")]
public class LevelData : ScriptableObject
{
    public PotteryModelData TargetModelData;
}
