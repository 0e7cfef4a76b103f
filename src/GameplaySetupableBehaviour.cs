/*
 * Contract for behaviours that are set up by level index, cleared, and switched to skip empty
 * data.
 */
using UnityEngine;

public abstract class GameplaySetupableBehaviour : MonoBehaviour
{
    public abstract void SetupForLevelIndex(int levelIndex);
    public abstract void Clear();
    public abstract void SetSkipEmptyData(bool value);
}
