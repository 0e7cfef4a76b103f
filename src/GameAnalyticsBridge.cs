/*
 * Placeholder analytics bridge: Init only logs an error about a missing debug symbol, and the
 * progression report methods do nothing.
 */
using UnityEngine;

public class GameAnalyticsBridge : MonoBehaviour
{
    public bool IsSelfInitializing = false;
    
    void Start()
    {
        // Init runs on Start only when IsSelfInitializing is set; otherwise callers must invoke
        // it.
        if (IsSelfInitializing)
            Init();
    }
    
    public void Init()
    {
        Debug.LogError("SOLVEREN_GA not added to debug symbols", gameObject);
    }

    public void ReportProgressionStart()
    {
    }

    public void ReportProgressionStartLevel(int levelIndex)
    {
    }
    
    public void ReportProgressionWinLevel(int levelIndex)
    {
    }
    
    public void ReportProgressionLoseLevel(int levelIndex)
    {
    }
}
