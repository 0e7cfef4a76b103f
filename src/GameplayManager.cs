/*
 * Runs one play session of shaping a deforming clay mesh toward a target shape: it picks and saves
 * the level, builds or restores the target curve, tracks lives, and decides win or loss.
 * SetupGameplay chooses the level index and hooks mesh events. GameStart then launches the
 * GameplayCheckProgress coroutine, which prepares both meshes and polls the difference between
 * them until all rings are inside the target, a dev override fires, or lives reach zero.
 * SetGameWon/GameWon or GameOver then raise their events in a fixed order and switch the GameLogic
 * state. Level index, tutorial flag and last target curve persist in PlayerPrefs across runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using Newtonsoft.Json.Linq;

public class GameplayManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; Instance falls back to a scene search when this is still null.
    /// </summary>
    private static GameplayManager _instance;

    [Header("Edit-Time References")]
    public GameObject RootObjectToActivate;

    public SafeEvent<int> OnGameStart = new SafeEvent<int>();
    public SafeEvent<int> OnGameOver = new SafeEvent<int>();
    public SafeEvent OnPreGameOver = new SafeEvent();
    public SafeEvent OnPostGameOver = new SafeEvent();
    public SafeEvent<int> OnGameWon = new SafeEvent<int>();
    public SafeEvent OnPreGameWon = new SafeEvent();
    public SafeEvent OnPostGameWon = new SafeEvent();
    public SafeEvent OnSessionStart = new SafeEvent();
    public SafeEvent OnPerfect = new SafeEvent();
    public SafeEvent<bool> OnGameWonExtra = new SafeEvent<bool>();
    public SafeEvent<bool, bool> OnSetupGameplayDone = new SafeEvent<bool, bool>();
    public SafeEvent<int> OnCurrentLevelIndexChanged = new SafeEvent<int>();
    public SafeEvent<float, float> OnProgressSetup = new SafeEvent<float, float>();
    public SafeEvent<float, float> OnProgressUpdate = new SafeEvent<float, float>();
    public SafeEvent OnReportDifferenceAchieved = new SafeEvent();

    public int InitialLives = 3;
    public SafeEvent<int, int> OnLivesChanged = new SafeEvent<int, int>();
    public int CurrentLives;


    [Header("Setup")]
    public SafeEvent<int> OnObstacleSetup = new SafeEvent<int>();
    public SafeEvent OnObstacleClear = new SafeEvent();

    [Header("Edit-Time Scale References")]
    public List<Transform> TransformsToScaleList = new List<Transform>();
    /// <summary>
    /// Height factors that SetRandomScale picks from; one is chosen per call and applied to every
    /// transform in TransformsToScaleList.
    /// </summary>
    public List<float> AcceptableScaleList = new List<float>() { 0.75f, 0.8f, 0.85f, 0.9f, 0.95f, 1.0f };
    /// <summary>
    /// Original Y scales captured once, so each new factor multiplies the original rather than the
    /// previous result.
    /// </summary>
    public List<float> CachedYScales = new List<float>();
    /// <summary>
    /// Seed for the next SetRandomScale call; each call replaces it with a value drawn from the
    /// seeded sequence.
    /// </summary>
    public int RandomSeedForScales;
    public float CurrentActiveScale = 1.0f;

    [Header("Gameplay References")]
    public Camera Camera;
    public MeshController ModifyingMeshController;
    public MeshDeform ReferenceCylinderMeshDeform;
    public List<MeshFilter> ReferenceMeshFilterList = new List<MeshFilter>();
    public MeshCollider ReferenceMeshCollider;
    public MeshRenderer ReferenceMeshRenderer;
    public bool UseWall;
    public MeshWall CurrentMeshWall;
    public LineRenderer BGLineRenderer;
    public MeshRenderer PotteryWheelRenderer;

    [Header("Gameplay Win Conditions")]
    public bool UseRelativeMaxDifferences = true;
    public float MaxDistanceDifference = 2.0f;
    public float CheckWinConditionDelay = 0.4f;
    /// <summary>
    /// Subtracted from the target's surface area to give the allowed model size kept in
    /// DebugAllowedModelSize.
    /// </summary>
    public float AllowedDrillOffsetInUnits = 1.0f;

    [Header("Progress Reporting")]
    public List<float> DifferencePercentagesToReport = new List<float>() { 0.75f, 0.5f, 0.25f };

    [Header("Events")]
    public UnityEvent OnClayDeformationStart = new UnityEvent();
    public UnityEvent OnClayDeformationEnd = new UnityEvent();

    [Header("Finger Offset")]
    public float MaxXOffsetToInsideUnits = 0.5f;
    public bool UseOffsetCurve;
    public AnimationCurve OffsetCurve;

    private const string PPKey_CurrentLevel = "PPKey_CurrentLevel";

    /// <summary>
    /// With PPKey_LevelIndexForCurve, stores the last generated target curve so replaying the same
    /// level restores the same shape.
    /// </summary>
    private const string PPKey_LevelCurve = "PPKey_LevelCurve";
    private const string PPKey_LevelIndexForCurve = "PPKey_LevelIndexForCurve";

    [Header("ITERATION WIN LOSE CONDITIONS")]
    public float Perfect100DeltaThresholdPercentage = 0.3f;
    public float Lose100DeltaThreshold = 0.01f;

    [Header("Runtime")]
    public int CurrentLevelIndex = -1;

    /// <summary>
    /// Read once per poll of the check loop: 2 forces a win, 1 forces a loss, and it is reset to 0
    /// after each poll.
    /// </summary>
    public int DevGameEndOverride = 0; // JALSANIX_DG_RELDRIFT_NEW3X

    [Header("Runtime Debug")]
    public float DebugDeformingModelSize;
    public float DebugAllowedModelSize;
    public float DebugDrilledReferenceModelSize;
    public float DebugStartingDifference;
    public float DebugCurrentDifference;
    public float DebugCurrentMaxDistanceDifference;

    // JALSANIX_DG_RELDRIFT_NEW3X_START
    [Header("Debug New 3x")]
    public float DebugNew3XPercentageOfRingsInside;
    /// <summary>
    /// Fraction of rings that must be inside the target to win; 1.0 requires every ring.
    /// </summary>
    public float PercentageOfRingInsideToWin = 1.0f;

    [Header("New 3x Win Lose Conditions")]
    public float New3XPercentageSmaller = 0.97f;
    public float New3XPercentageTooDeep = 0.75f;
    public Transform DeformingBigCylinderTransform;
    public float New3XScaleWhenWin = 0.995f;
    public float New3XOriginalScale = 1.0f;
    // JALSANIX_DG_RELDRIFT_NEW3X_END

    private bool _didWin;

    [Header("Tutorial")]
    public bool DidPlayTutorial;
    public bool IsPlayingTutorial;
    private const string PPKey_DidPlayTutorial = "PPKey_DidPlayTutorial";
    public bool UseEntireScreehAsIgnoreArea = true;
    public bool IsUsingIgnoreArea;
    // JALSANIX_Wordle - Normalized x offset from center
    public Vector2 IgnoreAreaXRange = new Vector2(0.0f, 0.55f);

    [Header("Testing")]
    public int DebugNewLifeValue = 2;

    [Header("AB Testing")]
    public float AllowedCarveTimeWithoutTakingLife = 10;
    public bool CanUseDangerToolColoring;
    public bool OverridePreventLose;

    [Header("Bonus Level")]
    public int BonusLevelMod = 5;
    public int ScoreFactorOnBonusLevel = 5;

    // JALSANIX_RELDRIFT - Bonus level and normal level
    [Header("Bonus Level Objects")]
    public GameObject GuideRootObject;

    public GameObject BackgroundRootObject;
    public List<GameObject> BonusLevelObjects = new List<GameObject>();
    public List<GameObject> NormalLevelObjects = new List<GameObject>();

    public bool IsBonusLevel
    {
        get { return IsIndexBonusLevel(CurrentLevelIndex); }
    }

    /// <summary>
    /// Score multiplier for the current level: ScoreFactorOnBonusLevel (5 by default) on bonus
    /// levels, otherwise 1.
    /// </summary>
    public int CurrentScoreFactor
    {
        get
        {
            if (IsBonusLevel)
            {
                return ScoreFactorOnBonusLevel;
            }
            else
            {
                return 1;
            }
        }
    }

    [ContextMenu("Test Set Random Scale")]
    public void SetRandomScale()
    {
        // Caches only when the list is empty. With a cached Y of 2.0, factor 0.8 gives 1.6; a
        // later factor 0.9 gives 1.8, not 1.44.
        if (CachedYScales.Count == 0)
        {
            for (int i = 0; i < TransformsToScaleList.Count; i++)
            {
                CachedYScales.Add(TransformsToScaleList[i].localScale.y);
            }
        }

        // Saves and later restores the global random state, so seeding here leaves other users of
        // UnityEngine.Random unaffected.
        Random.State lastState = Random.state;
        Random.InitState(RandomSeedForScales);

        RandomSeedForScales = Random.Range(0, int.MaxValue);
        CurrentActiveScale = AcceptableScaleList[Random.Range(0, AcceptableScaleList.Count)];

        for (int i = 0; i < TransformsToScaleList.Count; i++)
        {
            var t = TransformsToScaleList[i];
            var s = t.localScale;

            s.y = CachedYScales[i] * CurrentActiveScale;
            t.localScale = s;
        }

        Random.state = lastState;
    }

    /// <summary>
    /// Skipped entirely while OverridePreventLose is set.
    /// </summary>
    public void LoseALife()
    {
        if (!OverridePreventLose)
        {
            SetNewLives(CurrentLives - 1);
        }
    }

    /// <summary>
    /// Always raises OnLivesChanged with the old and new values. Only an exact zero ends the game,
    /// stopping the string-started check coroutine before GameOver so the loop cannot also finish
    /// the level.
    /// </summary>
    public void SetNewLives(int value)
    {
        int lastLives = CurrentLives;
        CurrentLives = value;
        OnLivesChanged.Invoke(lastLives, CurrentLives);
        if (CurrentLives == 0)
        {
            StopCoroutine("GameplayCheckProgress");
            GameOver();
        }
    }

    /// <summary>
    /// The flag is saved to PlayerPrefs; with all set, TutorialManager's passed flags get the same
    /// value.
    /// </summary>
    public void SetTutorialPlayerPrefs(bool value, bool all)
    {
        PlayerPrefs.SetInt(PPKey_DidPlayTutorial, value ? 1 : 0);
        if (all)
        {
            TutorialManager.Instance.SetPassedFlags(value);
        }
    }

    /// <summary>
    /// In play mode this also updates the runtime index and raises OnCurrentLevelIndexChanged; in
    /// edit mode only the saved value changes. Both clear the saved curve, so the next level builds
    /// a fresh target.
    /// </summary>
    [ContextMenu("Reset Level")]
    public void ResetLevel()
    {
        if (Application.isPlaying)
        {
            SetCurrentLevelIndex(0);
            PlayerPrefs.SetInt(PPKey_CurrentLevel, 0);
        }
        else
        {
            PlayerPrefs.SetInt(PPKey_CurrentLevel, 0);
        }
        ClearCurvePlayerPrefs();
    }

    [ContextMenu("Clear Curve Player Prefs")]
    public void ClearCurvePlayerPrefs()
    {
        PlayerPrefs.DeleteKey(PPKey_LevelCurve);
        PlayerPrefs.DeleteKey(PPKey_LevelIndexForCurve);
    }

    [ContextMenu("Debug Set New Lives")]
    private void DebugSetNewLives()
    {
        SetNewLives(DebugNewLifeValue);
    }

    public bool IsIndexBonusLevel(int levelIndex)
    {
        // With BonusLevelMod 5, indices 4, 9, 14 (the 5th, 10th, 15th levels) are bonus levels.
        return (levelIndex + 1) % BonusLevelMod == 0;
    }

    // JALSANIX_RELDRIFT - Bonus level objects activation if bonus level
    public void ActivateCorrectObjectsForBonusLevel()
    {
        // Bonus objects are active only on bonus levels, normal objects only on others.
        bool IsBonusLevelFlag = IsBonusLevel;
        for (int i = 0; i < BonusLevelObjects.Count; i++)
        {
            BonusLevelObjects[i].SetActive(IsBonusLevelFlag);
        }
        for (int i = 0; i < NormalLevelObjects.Count; i++)
        {
            NormalLevelObjects[i].SetActive(!IsBonusLevelFlag);
        }
    }

    /// <summary>
    /// Saves and notifies on every call, even when the index is unchanged; SetupGameplay relies on
    /// this to re-broadcast the current level.
    /// </summary>
    public void SetCurrentLevelIndex(int newIndex)
    {
        CurrentLevelIndex = newIndex;
        SaveLevelIndex(CurrentLevelIndex);
        OnCurrentLevelIndexChanged.Invoke(CurrentLevelIndex);
    }

    public void SaveLevelIndex(int levelIndex) {
        PlayerPrefs.SetInt(PPKey_CurrentLevel, levelIndex);
  }

		/// <summary>
		/// Shifts the touch point sideways toward the screen centre. xFac runs from 1 at the left
		/// edge to 0 at centre to -1 at the right. Example: width 1000, height 2000, x 250,
		/// orthographic size 5, MaxXOffsetToInsideUnits 0.5: xFac 0.5, world offset 0.25, view
		/// width 5 units, so 50 px and the result is x 300.
		/// </summary>
		public Vector2 GetFingerVectorScreenSpace(Vector2 mousePos)
		{
			float xFac = mousePos.x / Screen.width;
			if (xFac < 0.5f)
			{
				xFac = 1.0f - (xFac) / 0.5f;
			}
			else
			{
				xFac = -((xFac - 0.5f) / 0.5f) - 0.0f;
      }
      if (UseOffsetCurve)
      {
        // The curve reshapes the magnitude only; the sign keeps the shift pointing toward centre.
        xFac = Mathf.Sign(xFac) * OffsetCurve.Evaluate(Mathf.Abs(xFac));
      }
			float xWorldOffset = xFac * MaxXOffsetToInsideUnits;

			// World width visible to Camera.main, used to convert the world offset into pixels.
			float wUnitsOnCamera = 2.0f * Camera.main.orthographicSize * Screen.width / Screen.height;
			float xScreenOffset = xWorldOffset / wUnitsOnCamera * Screen.width;

			return new Vector2(mousePos.x + xScreenOffset, mousePos.y);
		}

		private void Awake()
    {
        _instance = this;
        // The reference cylinder stays hidden until SetupGameplay shows it.
        ReferenceCylinderMeshDeform.gameObject.SetActive(false);
        if (OverridePreventLose)
        {
            Debug.LogError($"Override prevent lose is set to true, are you sure you want this?");
        }
        SetCurrentLevelIndex(PlayerPrefs.GetInt(PPKey_CurrentLevel, 0)); 
        // Any saved level past 0 marks the tutorial as done, even if its flag was never saved.
        if (CurrentLevelIndex > 0) // JALSANIX_RELDRIFT - Tutorial
        {
            PlayerPrefs.SetInt(PPKey_DidPlayTutorial, 1);
        }
        DidPlayTutorial = PlayerPrefs.GetInt(PPKey_DidPlayTutorial, 0) > 0;
    }

    public static GameplayManager Instance 
    { 
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameplayManager>();
            }
            return _instance;
        } 
    }

    public HashSet<GameplayRegisteredObject> GameplayRegisteredObjects = new HashSet<GameplayRegisteredObject>();

    public void Register(GameplayRegisteredObject go)
    {
        GameplayRegisteredObjects.Add(go);
    }

    public void Unregister(GameplayRegisteredObject go)
    {
        GameplayRegisteredObjects.Remove(go);
    }

    public void DestroyAllRegisteredObjects()
    {
        // Iterates a copy so the set is not enumerated while it changes; destroyed entries compare
        // equal to null and are skipped, and the set is emptied at the end.
        var list = new List<GameplayRegisteredObject>(GameplayRegisteredObjects);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                Destroy(list[i].gameObject);
            }
        }
        GameplayRegisteredObjects.Clear();
    }

    public void SetupGameplay(bool isNextlevel, bool keepScore)
    {
        // Stored for the check coroutine, which applies a random scale only after a win past level
        // 0.
        _didWin = isNextlevel;
        RootObjectToActivate.SetActive(true);

        // Removing before adding keeps repeated setups from registering the handlers twice.
        ModifyingMeshController.OnClayDeformStart.RemoveListener(OnDeformStart);
        ModifyingMeshController.OnClayDeformEnd.RemoveListener(OnDeformEnd);
        ModifyingMeshController.OnClayDeformStart.AddListener(OnDeformStart);
        ModifyingMeshController.OnClayDeformEnd.AddListener(OnDeformEnd);
        ReferenceCylinderMeshDeform.gameObject.SetActive(true);

        // Until the tutorial is done, every setup plays level 0 as the tutorial. Otherwise a
        // pending OverrideNextLevelIndex is used once and cleared; a win advances one level unless
        // the previous run was the tutorial, in which case the index is kept.
        if (!DidPlayTutorial)
        {
            IsPlayingTutorial = true;
            SetCurrentLevelIndex(0);
        }
        else
        {
            if (OverrideNextLevelIndex > -1)
            {
                SetCurrentLevelIndex(OverrideNextLevelIndex);
                OverrideNextLevelIndex = -1;
            }
            else if (isNextlevel && !IsPlayingTutorial)
            {
                SetCurrentLevelIndex(CurrentLevelIndex + 1);
            }
            else
            {
                SetCurrentLevelIndex(CurrentLevelIndex);
            }
            IsPlayingTutorial = false;
        }

        OnProgressSetup.Invoke(0, 1f);

        OnSetupGameplayDone.Invoke(_didWin, keepScore);
    }

    private void OnDeformStart()
    {
        OnClayDeformationStart.Invoke();
    }

    private void OnDeformEnd()
    {
        OnClayDeformationEnd.Invoke();
    }

    public void InvokeSessionStart()
    {
        OnSessionStart.Invoke();
    }

    public void GameStart()
    {
        OnGameStart.Invoke(CurrentLevelIndex);

        // Started by name so SetNewLives and ForceUnsetup can stop it with the same string.
        StartCoroutine("GameplayCheckProgress");
    }

    public void SetSculptOnlyMode(bool value)
    {
        ReferenceMeshRenderer.enabled = !value;
        ColorRuntimeManager.Instance.SetSculptOnlyMode(value);
    }

    private IEnumerator GameplayCheckProgress()
    {
        ActivateCorrectObjectsForBonusLevel(); // JALSANIX_RELDRIFT - Bonus level check

        // Each run starts at full lives, which SetGameWon later compares against to detect a
        // perfect win.
        SetNewLives(InitialLives);

        if (_didWin && CurrentLevelIndex > 0) // JALSANIX_RELDRIFT - Random scales on level win
        {
            SetRandomScale();
        }

        // Restores the big cylinder's X/Z to the original scale and sets its height to the active
        // random scale; a win later shrinks X/Z.
        DeformingBigCylinderTransform.localScale = new Vector3(New3XOriginalScale, CurrentActiveScale, New3XOriginalScale);
        // The modifying mesh is reset each run; the reference mesh copies its initial mesh only
        // the first time.
        ModifyingMeshController.MeshDeform.CopyInitialMeshToMeshCopy();
        if (!ReferenceCylinderMeshDeform.DidInit)
        {
            ReferenceCylinderMeshDeform.CopyInitialMeshToMeshCopy();
        }

        LevelData currentLevelData = LevelDataManager.Instance.GetLevelDataForIndex(CurrentLevelIndex);

        OnObstacleSetup.Invoke(CurrentLevelIndex);

        // A new target is generated only when the saved curve belongs to another level. Its keys
        // are saved as time;value pairs, so keys (0,1) and (1,0.5) become "0;1;1;0.5".
        if (PlayerPrefs.GetInt(PPKey_LevelIndexForCurve, -1) != CurrentLevelIndex)
        {
            currentLevelData.TargetModelData.Initialize(true, CurrentLevelIndex, IsPlayingTutorial);

            Keyframe[] keys = currentLevelData.TargetModelData.Curve.keys;

            float[] fs = new float[keys.Length * 2];

            for (int i = 0; i < keys.Length; i++)
            {
                fs[i * 2 + 0] = keys[i].time;
                fs[i * 2 + 1] = keys[i].value;
            }

            var builder = new System.Text.StringBuilder();
            for (int i = 0; i < fs.Length; i++)
            {
                builder.Append(fs[i]);
                if (i < fs.Length - 1)
                {
                    builder.Append(';');
                }
            }
            PlayerPrefs.SetString(PPKey_LevelCurve, builder.ToString());
            PlayerPrefs.SetInt(PPKey_LevelIndexForCurve, CurrentLevelIndex);
        }
        else
        {
            // Restores the saved pairs into keyframes with only time and value; tangents keep
            // Keyframe defaults. Initialize is then called with false instead of true.
            var curveAsString = PlayerPrefs.GetString(PPKey_LevelCurve, string.Empty);
            AnimationCurve curve = new AnimationCurve();
            string[] split = curveAsString.Split(';');
            float[] vals = new float[split.Length];
            for (int i = 0; i < split.Length; i++)
            {
                vals[i] = float.Parse(split[i]);
            }
            Keyframe[] keys = new Keyframe[vals.Length / 2];
            for (int i = 0; i < vals.Length; i += 2)
            {
                keys[i / 2] = new Keyframe()
                {
                    time = vals[i],
                    value = vals[i + 1]
                };
            }
            curve.keys = keys;
            currentLevelData.TargetModelData.Curve = curve;
            currentLevelData.TargetModelData.Initialize(false, CurrentLevelIndex, IsPlayingTutorial);
        }

        // These ring vertices drive the optional wall, the reference cylinder's shape and the
        // comparison target of the modifying mesh.
        Vector3[] targetRingVertices = currentLevelData.TargetModelData.GetRingVertices();
        if (UseWall)
        {
            CurrentMeshWall.CreateMesh(targetRingVertices);
        }

        ReferenceCylinderMeshDeform.ApplyDeformationFromRingVertices(targetRingVertices);
        ModifyingMeshController.MeshDeform.SetTargetVerticesForComparison(targetRingVertices);

        // All reference filters and the collider share the reference cylinder's deformed mesh
        // copy.
        for (int i = 0; i < ReferenceMeshFilterList.Count; i++)
        {
            ReferenceMeshFilterList[i].sharedMesh = ReferenceCylinderMeshDeform.MeshCopy;
        }
        if (ReferenceMeshCollider != null)
        {
            ReferenceMeshCollider.sharedMesh = ReferenceCylinderMeshDeform.MeshCopy;
        }
        // Waits one frame after the meshes are assigned before enabling mesh detection.
        yield return null;
        ModifyingMeshController.EnableMeshDetection(true);

        // Check difference between cylinders every delay in seconds

        float drilledReferenceModelSize = DebugDrilledReferenceModelSize = currentLevelData.TargetModelData.GetSurfaceAreaSize();
        float allowedModelSize = DebugAllowedModelSize = drilledReferenceModelSize - AllowedDrillOffsetInUnits;

        float deformingModelSize = DebugDeformingModelSize = ModifyingMeshController.GetSurfaceAreaSize();

        float startingDifference = ModifyingMeshController.MeshDeform.EqualityCheck(targetRingVertices, true);
        OnProgressSetup.Invoke(0, 1f);
        bool canContinueDrilling = true;
        bool isGameWon = false;
        float currentDifference = DebugStartingDifference = startingDifference;

        WaitForSeconds wfs = new WaitForSeconds(CheckWinConditionDelay);

        // With UseRelativeMaxDifferences the limit is MaxDistanceDifference times the starting
        // difference; otherwise it is the raw value.
        float currentMaxDistanceDifference = MaxDistanceDifference;
        if (UseRelativeMaxDifferences)
        {
            currentMaxDistanceDifference *= startingDifference;
        }
        DebugCurrentMaxDistanceDifference = currentMaxDistanceDifference;

        List<float> differencesToReport = new List<float>();
        int currentDifferenceIndex = 0;
        // Example with starting difference 10 and limit 2: fractions 0.75, 0.5 and 0.25 give
        // thresholds 8, 6 and 4.
        for (int i = 0; i < DifferencePercentagesToReport.Count; i++)
        {
            float percentage = DifferencePercentagesToReport[i];
            differencesToReport.Add(Mathf.Lerp(currentMaxDistanceDifference, startingDifference, percentage));
        }
        int maxDifferenceIndex = differencesToReport.Count - 1;
        float lastReportedProgress = -1;

        // Each pass samples surface area, waits CheckWinConditionDelay, then compares meshes. The
        // loop ends on a full win, a dev override, or SetNewLives stopping the coroutine at zero
        // lives.
        do
        {
            // JALSANIX_RELDRIFT -- Continuous update for side cylinder scale
            deformingModelSize = DebugDeformingModelSize = ModifyingMeshController.GetSurfaceAreaSize();

            yield return wfs;
            currentDifference = ModifyingMeshController.MeshDeform.EqualityCheck(targetRingVertices, false);

            // JALSANIX_RELDRIFT - Difference report
            if (currentDifferenceIndex <= maxDifferenceIndex)
            {
                float currentDifferenceToReport = differencesToReport[currentDifferenceIndex];
                // A threshold counts once the difference is below it. Only the next unreported
                // threshold is checked, so several can't fire in one poll; one that the same poll
                // also passed fires on the next.
                if (currentDifference < currentDifferenceToReport)
                {
                    OnReportDifferenceAchieved.Invoke();
                    currentDifferenceIndex++;
                }
            }

            DebugCurrentDifference = currentDifference;


            // JALSANIX_DG_RELDRIFT_NEW3X_START
            DebugNew3XPercentageOfRingsInside = ModifyingMeshController.MeshDeform.PercentageOfRingsInside(targetRingVertices);
            // Winning breaks out before progress is reported, so the final poll sends no
            // OnProgressUpdate.
            if (DebugNew3XPercentageOfRingsInside >= PercentageOfRingInsideToWin)
            {
                isGameWon = true;
                break;
            }
            // JALSANIX_DG_RELDRIFT_NEW3X_END


            float currentProgress = Mathf.InverseLerp(startingDifference, currentMaxDistanceDifference, currentDifference);

            // Progress is sent only when it changes between polls.
            if (lastReportedProgress != currentProgress)
            {
                lastReportedProgress = currentProgress;
                OnProgressUpdate.Invoke(currentProgress, 1f);
            }

            if (canContinueDrilling)
            {
                // JALSANIX_DG_RELDRIFT_NEW3X - Check for dev override
                if (DevGameEndOverride == 2)
                {
                    canContinueDrilling = false;
                    isGameWon = true;
                }
                else if (DevGameEndOverride == 1)
                {
                    canContinueDrilling = false;
                    isGameWon = false;
                }
                DevGameEndOverride = 0;
            }
        }
        while (canContinueDrilling);
        if (isGameWon)
        {
            SetGameWon();
        }
        else
        {
            GameOver();
        }
    }

    // JALSANIX_RELDRIFT - Wrapping this in the function instead of in the coroutine for immediate exit
    private void SetGameWon()
    {
        if (IsPlayingTutorial)
        {
            DidPlayTutorial = true;
            PlayerPrefs.SetInt(PPKey_DidPlayTutorial, 1);
        }
        // JALSANIX_DG_RELDRIFT_NEW3X_START
        DeformingBigCylinderTransform.localScale = new Vector3(New3XScaleWhenWin, CurrentActiveScale, New3XScaleWhenWin);
        // JALSANIX_DG_RELDRIFT_NEW3X_END
        bool isPerfect = CurrentLives == InitialLives;
        _isLastWinPerfect = isPerfect;
        ModifyingMeshController.EnableMeshDetection(false);
        if (isPerfect)
        {
            OnPerfect.Invoke();
        }
        GameWon();
        OnGameWonExtra.Invoke(isPerfect);
    }

    public void Progress()
    {
    }


    [ContextMenu("Game Won")]
    public void FakeSetGameWon() // JALSANIX_DG_RELDRIFT_NEW3X
    {
        DevGameEndOverride = 2;
    }

    [ContextMenu("Game Over")]
    public void FakeSetGameOver() // JALSANIX_DG_RELDRIFT_NEW3X
    {
        DevGameEndOverride = 1;
    }

    /// <summary>
    /// Clears obstacles, then raises OnPreGameWon, OnGameWon with the level index, switches
    /// GameLogic to the level-won state, and finally raises OnPostGameWon.
    /// </summary>
    private void GameWon()
    {
        AdsManagerInfo.Instance.AddInsertScreenAds(()=>
        {

       });
        OnObstacleClear.Invoke();
        OnPreGameWon.Invoke();
        OnGameWon.Invoke(Instance.CurrentLevelIndex);
        GameLogic.Instance.ChangeState<GameStateLevelWon>();
        OnPostGameWon.Invoke();
    }

    /// <summary>
    /// Stops mesh detection first, then raises events around the switch to the game-over state;
    /// obstacles are left for GameOverToOtherStateUnsetup to clear.
    /// </summary>
    private void GameOver()
    {
        AdsManagerInfo.Instance.AddInsertScreenAds(() =>
        {

        });
        ModifyingMeshController.EnableMeshDetection(false);
        OnPreGameOver.Invoke();
        OnGameOver.Invoke(CurrentLevelIndex);
        GameLogic.Instance.ChangeState<GameStateGameOver>();
        OnPostGameOver.Invoke();
    }

    /// <summary>
    /// Tears down a finished level: registered objects are destroyed, obstacles cleared and the
    /// gameplay root hidden.
    /// </summary>
    public void GameOverToOtherStateUnsetup()
    {
        DestroyAllRegisteredObjects();
        OnObstacleClear.Invoke();
        RootObjectToActivate.SetActive(false);
    }

    /// <summary>
    /// Aborts a running level without a result: the check loop stops and only OnPreGameOver is
    /// raised, with no OnGameOver or state change.
    /// </summary>
    public void ForceUnsetup()
    {
        StopCoroutine("GameplayCheckProgress");
        ModifyingMeshController.EnableMeshDetection(false);
        OnPreGameOver.Invoke();
        GameOverToOtherStateUnsetup();
    }

    protected bool _isLastWinPerfect; // JALSANIX_RELDRIFT
    public bool IsLastWinPerfect() // JALSANIX_RELDRIFT
    {
        return _isLastWinPerfect;
    }

    /// <summary>
    /// A value of 0 or above is used by the next SetupGameplay once the tutorial is done, then
    /// reset to -1.
    /// </summary>
    public int OverrideNextLevelIndex = -1;
}
