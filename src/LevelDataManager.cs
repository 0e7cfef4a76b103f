/*
 * Asset listing each level's data, loaded once from a Resources asset named LevelDataManager and
 * looked up by index, with any out-of-range index sent to the last level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelDataManager", menuName = "Belvaren/LevelDataManager")]
public class LevelDataManager : ScriptableObject
{
    public List<LevelData> LevelData = new List<LevelData>();

    private static LevelDataManager _instance;

    public static LevelDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<LevelDataManager>("LevelDataManager");
            }

            return _instance;
        }
    }

    public LevelData GetLevelDataForIndex(int index)
    {
        //index won't wrap around if out of range
        if (index >= 0 && index < LevelData.Count)
        {
            return LevelData[index];
        }
        else
        {
            // Any negative or too-large index gives the last entry, so index 7 with 5 levels
            // returns entry 4; an empty list makes this index -1 and throws.
            return LevelData[LevelData.Count-1];
        }
    }
}
