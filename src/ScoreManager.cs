/*
 * Keeps a running score, a best score saved in PlayerPrefs, and a display score that counts up
 * toward the running score, and raises an event for each change. Start loads the best score and
 * subscribes to GameplayManager events. While clay deformation runs, a coroutine adds score at
 * fixed intervals. A win adds a bonus for each remaining life. A win or a game over saves any new
 * best score, reports whether it was a record, and snaps the display to the running score.
 * IsScoringAllowed gates the three-argument AddToCurrentScore and the win and game-over handlers,
 * but not SetCurrentScore or the one-argument AddToCurrentScore.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton
/// </summary>
public class ScoreManager : MonoBehaviour {
    private static ScoreManager _instance; //!singleton
    /// <summary>
    /// Finds the scene's ScoreManager on first access and caches it; if there is none, it returns
    /// null and searches again on the next access.
    /// </summary>
    public static ScoreManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ScoreManager>();
            }
            return _instance;
        }
    }

    //prefs
    private const string PPKey_MaxScore = "PPKey_MaxScore";

    //properties
    public int MaxScore;
    public int CurrentScore;

    //Runtime update properties
    public int DisplayScore;

    public int ScoreOnLevelCompletePerLifeStar;

    // active displays increase with each additional display on with cross content only
    //properties
    [Header("Active Displays")]
    public int CurrentlyActiveDisplays = 0;



    //Runtime state controled externally
    [Header("Runtime - current state")]
    public bool IsScoringAllowed = true;
    public bool IsSpawningFloatingTextAllowed = true;

    //Events
    public SafeEvent<int> OnCurrentScoreChanged = new SafeEvent<int>();
    public SafeEvent<int> OnMaxScoreChanged = new SafeEvent<int>();
    public SafeEvent<bool> OnNewRecordReached = new SafeEvent<bool>(); //true is last game was new highscore
    public SafeEvent<int, Vector2> OnScoreAdded = new SafeEvent<int, Vector2>();
    public SafeEvent<int> OnDisplayScoreChanged = new SafeEvent<int>();

    [Header("Settings")]
    public float MinTimeBeforeFirstScore = 0.1f;
    public float DelayBetweenScores = .25f;
    public int ScoreAmountPerDelay = 1;

    [Header("Debug")]
    public int DebugAddScoreAmount = 10;


    //scripts
    public SafeEvent<int,int> OnCurrentlyActiveDisplaysChanged = new SafeEvent<int, int>();//<prev,current>

    /// <summary>
    /// Moves the counter by one in either direction and passes the old and new values to listeners,
    /// e.g. 2 with shouldAdd false reports (2, 1).
    /// </summary>
    public void ChangeDisplayCount(bool shouldAdd) {
        int prev = CurrentlyActiveDisplays;
        int sign = shouldAdd ? 1 : -1;
        CurrentlyActiveDisplays += sign;

        OnCurrentlyActiveDisplaysChanged.Invoke(prev, CurrentlyActiveDisplays);
    }

    /// <summary>
    /// Only the field and the stored value change here; OnMaxScoreChanged is not raised.
    /// </summary>
    public void ResetMaxScore() {
        MaxScore = 0;
        PlayerPrefs.SetInt(PPKey_MaxScore, MaxScore);
    }
    private void LoadMaxScore() {
        MaxScore = PlayerPrefs.GetInt(PPKey_MaxScore, 0);
        OnMaxScoreChanged.Invoke(MaxScore);
    }
    private void UpdateAndSaveMaxScore() {
        // Saves only on a strict improvement, so equalling the best score is not a record;
        // OnGameWon and OnGameOver compare MaxScore before and after this call to decide what
        // OnNewRecordReached reports.
        if (CurrentScore > MaxScore) {
            MaxScore = CurrentScore;
            PlayerPrefs.SetInt(PPKey_MaxScore, MaxScore);
            OnMaxScoreChanged.Invoke(MaxScore);
        }
    }

    /// <summary>
    /// One count-up step per call, of ScoreAmountPerDelay times CurrentScoreFactor, for example 1 *
    /// 3 = 3, never past CurrentScore. The event fires even when no step was taken.
    /// </summary>
    public void RefreshScoreSingleUpdate() {
        // The step only ever raises DisplayScore, e.g. display 98, current 100, step 3 lands on
        // 100 rather than 101. If DisplayScore is above CurrentScore, it stays there until
        // RefreshScoreTotal runs.
        if (DisplayScore < CurrentScore) {
            DisplayScore = Mathf.Min(DisplayScore + ScoreAmountPerDelay * GameplayManager.Instance.CurrentScoreFactor, CurrentScore);
        }
        OnDisplayScoreChanged.Invoke(DisplayScore);
    }
    public void RefreshScoreTotal() {
        DisplayScore = CurrentScore;
        OnDisplayScoreChanged.Invoke(DisplayScore);
    }

    public void AddToCurrentScore(int addValue, bool shouldSpawnFloatingText, Vector2 floatingPosition) {
        if (IsScoringAllowed) {
            // Floating text is requested only for positive amounts; the non-short-circuit & gives
            // the same result as && for these two bools.
            if (addValue > 0 & shouldSpawnFloatingText) {
                OnScoreAdded.Invoke(addValue, floatingPosition);
            }
            AddToCurrentScore(addValue);
        }
    }
    public void AddToCurrentScore(int addValue) {
        // Unlike the three-argument overload, this ignores IsScoringAllowed.
        SetCurrentScore(CurrentScore + addValue);
    }
    public void SetCurrentScore(int newValue) {
        // The event fires on every call, even when the value does not change.
        CurrentScore = newValue;
        OnCurrentScoreChanged.Invoke(CurrentScore);
    }

    private void Start() {
        // The best score is loaded and announced before any gameplay event can try to raise it.
        LoadMaxScore();

        GameplayManager.Instance.OnSetupGameplayDone.AddListener(OnSetupGameplayDone);
        GameplayManager.Instance.OnGameOver.AddListener(OnGameOver);
        GameplayManager.Instance.OnGameWon.AddListener(OnGameWon);

        GameplayManager.Instance.OnClayDeformationStart.AddListener(StartClayDeformationLoop);
        GameplayManager.Instance.OnClayDeformationEnd.AddListener(EndClayDeformationLoop);
    }

    private void StartClayDeformationLoop() {
        // Starting the coroutine by name is what lets EndClayDeformationLoop stop it with the same
        // string.
        StartCoroutine("ScoringCRT");
    }
    private IEnumerator ScoringCRT() {
        //initial
        yield return new WaitForSeconds(MinTimeBeforeFirstScore);
        // The first award comes after MinTimeBeforeFirstScore and then every DelayBetweenScores,
        // e.g. 0.1 and 0.25 give awards at 0.1, 0.35 and 0.6 seconds, each worth
        // ScoreAmountPerDelay times the current score factor and shown at the finger.
        AddToCurrentScore(ScoreAmountPerDelay * GameplayManager.Instance.CurrentScoreFactor, true, GameplayManager.Instance.GetFingerVectorScreenSpace(CrossMobileInputUtilities.GetFirstMouseTouchPosition));

        //looping from now on
        var wfs = new WaitForSeconds(DelayBetweenScores);
        while (true) {
            yield return wfs;
            AddToCurrentScore(ScoreAmountPerDelay*GameplayManager.Instance.CurrentScoreFactor, true, GameplayManager.Instance.GetFingerVectorScreenSpace(CrossMobileInputUtilities.GetFirstMouseTouchPosition));
        }
    }

    private void EndClayDeformationLoop() {
        StopCoroutine("ScoringCRT");
    }

    private void AddScorePerLevelOver() {
        if (IsScoringAllowed) {
            // For example, 50 per life star with 3 lives left adds 150.
            AddToCurrentScore(ScoreOnLevelCompletePerLifeStar * GameplayManager.Instance.CurrentLives);
        }
    }

    #region State Listeners
    private void OnGameWon(int levelIndex) {
        if (IsScoringAllowed) {
            //score per lives
            AddScorePerLevelOver();

            //update max score
            int oldMaxScore = MaxScore;
            UpdateAndSaveMaxScore();
            if (oldMaxScore < MaxScore) {
                OnNewRecordReached.Invoke(true);
            } else {
                OnNewRecordReached.Invoke(false);
            }

            RefreshScoreTotal();
        }
    }
    private void OnGameOver(int levelIndex) {
        if (IsScoringAllowed) {
            //update display
            int oldMaxScore = MaxScore;
            UpdateAndSaveMaxScore();
            if (oldMaxScore < MaxScore) {
                OnNewRecordReached.Invoke(true);
            } else {
                OnNewRecordReached.Invoke(false);
            }

            RefreshScoreTotal();
        }
    }
    /// <summary>
    /// The score resets only after a lost round with keepScore false; after a win, the score
    /// carries into the next round.
    /// </summary>
    private void OnSetupGameplayDone(bool didWin, bool keepScore) {
        if (!didWin && !keepScore) {
            SetCurrentScore(0);
            // This is needed because the single-step update never lowers DisplayScore to the new
            // zero.
            RefreshScoreTotal();
        }
    }
    #endregion
}
