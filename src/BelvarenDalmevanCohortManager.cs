/*
 * Works out the player's cohort index once at Start and then applies level obstacle setup and
 * clear to the behaviours listed for that cohort. Start looks up the name returned by
 * DalmevanSauce in SpecialCohortNames, falling back to 0 when the name is empty or unknown. It
 * then subscribes to GameplayManager's setup and clear events and fires OnCohortIndexSet.
 * FinalCohortIndex lets the inspector override win over the resolved index. The result indexes
 * SetupableDataPerCohortList directly, so that list needs an entry for every index that can be
 * reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class BelvarenDalmevanCohortManager : MonoBehaviour
{
    /// <summary>
    /// -1 means not yet resolved; FinalCohortIndex turns it into 0 when read early.
    /// </summary>
    public int CohortIndex = -1;

    public SafeEvent OnCohortIndexSet = new SafeEvent();

    private static BelvarenDalmevanCohortManager _instance;

    public List<string> SpecialCohortNames = new List<string>();

    public bool ShouldOverrideCohortIndex;

    public int OverrideCohortIndexValue;

    public List<SetupableDataPerCohort> SetupableDataPerCohortList = new List<SetupableDataPerCohort>();

    /// <summary>
    /// Looks up the first instance in the loaded scene on first access and caches it; returns null
    /// if there is none.
    /// </summary>
    public static BelvarenDalmevanCohortManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BelvarenDalmevanCohortManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Read before Start with no override, it logs an error, stores 0 and returns 0, so later reads
    /// return 0 silently.
    /// </summary>
    public int FinalCohortIndex
    {
        get
        {
            if (ShouldOverrideCohortIndex)
            {
                return OverrideCohortIndexValue;
            }

            if (CohortIndex == -1)
            {
                Debug.LogError(
                    "EXO - BelvarenCohortManager - CohortIndex not yet set, setting to 0");

                CohortIndex = 0;
            }


            return CohortIndex;
        }
    }

    [ContextMenu("ShowDalmevanCohortDebugMenu")]
    public void ShowDalmevanCohortDebugMenu()
    {
    }

    private void Start()
    {
        var cohortName = DalmevanSauce.GetPlayerCohort();

        if (string.IsNullOrEmpty(cohortName))
        {
            CohortIndex = 0;
        }
        else
        {
            // The list position is the index, e.g. a name stored second gives 1; matching is
            // exact.
            var index = SpecialCohortNames.IndexOf(cohortName);

            if (index == -1)
            {
                Debug.LogError(
                    "EXO - BelvarenCohortManager - Invalid Cohort Name \"" + cohortName +
                    "\", setting cohort index to 0");

                CohortIndex = 0;
            }
            else
            {
                CohortIndex = index;
            }
        }

        Debug.LogWarning("EXO - BelvarenDalmevanCohortManager - Cohort Index = " + CohortIndex);

        // Subscribed only after the index is resolved, so obstacle callbacks use the player's
        // cohort rather than the early-read fallback.
        GameplayManager.Instance.OnObstacleSetup.AddListener(SetupObstacles);
        GameplayManager.Instance.OnObstacleClear.AddListener(ClearObstacles);

        // Invoked last so listeners read a resolved CohortIndex.
        OnCohortIndexSet.Invoke();
    }

    /// <summary>
    /// Sets up the behaviours of the player's cohort for the level, clearing the last level's first:
    /// a level jump sets up without a clear.
    /// </summary>
    private void SetupObstacles(int levelIndex)
    {
        ClearObstacles();
        var behaviours = SetupableDataPerCohortList[FinalCohortIndex].SetupableBehaviourList;
        for (int i = 0; i < behaviours.Count; i++)
        {
            behaviours[i].SetupForLevelIndex(levelIndex);
        }
    }

    /// <summary>
    /// Clears whichever cohort FinalCohortIndex names at call time, so toggling the override
    /// between setup and clear targets another list.
    /// </summary>
    private void ClearObstacles()
    {
        var behaviours = SetupableDataPerCohortList[FinalCohortIndex].SetupableBehaviourList;
        for (int i = 0; i < behaviours.Count; i++)
        {
            behaviours[i].Clear();
        }
    }
}
