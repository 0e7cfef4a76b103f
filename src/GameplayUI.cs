/*
 * Drives the gameplay HUD and the result screens from events. Start subscribes to GameplayManager,
 * ScoreManager and GameLogic events, and each listener writes to the matching texts, sliders, life
 * icons and level nodes. The same score, high score and level values are copied to the gameplay,
 * game-over and game-won texts. Floating texts are spawned for praise words and for score gains,
 * and a gain also pulses the score text through ScaleUpCRT. The pulse holds at full size until
 * ScoreManager reports no active displays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameplayUI : MonoBehaviour
{
    #region Instances

    /// <summary>
    /// Set in Awake, so other scripts must not read it before this object has woken.
    /// </summary>
    public static GameplayUI Instance;

    #endregion

    #region Field
    #region Level UI
    public Text LevelText;
    public Text LevelPrefixText;

    // game over, result screen etc
    public Text LevelTextGameOver;
    public Text LevelPrefixTextGameOver;

    #endregion

    #region Progress UI
    /// <summary>
    /// Both the slider and the progress text are optional; the progress listeners check each one
    /// for null.
    /// </summary>
    public Slider ProgressSlider;
    public Text ProgressText;
    #endregion

    #region Dynamic Text Keys
    [Header("Dynamic Text Keys")]
    public string PrefixTextLevelKey = "UI_gameplay_level";
    public string PrefixTextBonusLevelKey = "UI_gameplay_bonuslevel_title";
    #endregion

    #region Floating Text
    [Header("Floating Text")]
    public List<string> FloatingTextValues = new List<string>() { "Perfect!" };
    public string FloatingTextValuePerfect = "UI_gameplay_perfect";
    /// <summary>
    /// Index of the next key to use; it wraps at the list length.
    /// </summary>
    public int CurrentFloatingTextValueIndex;

    public GameObject FloatingTextWordPrefab;
    public RectTransform FloatingTextScreenMiddleRoot;
    #endregion

    #region Lives
    [Header("Lives")]
    public GameObject LivesGameObject;
    /// <summary>
    /// Life icons are coloured from the end of the list, so lost lives show first on the lowest
    /// indices.
    /// </summary>
    public List<Image> LivesImageList = new List<Image>();
    public Color LifeLostColor = Color.red;
    public Color LifeNormalColor = Color.white;

    #endregion

    #region Tap Hold
    [Header("Tap Hold")]
    public TapHoldUI TapHoldUI;
    #endregion

    #region High Score Menu
    [Header("High Score Menu")]
    public Text HighScoreMenuText;
    #endregion

    #region High Score In Game Over
    [Header("High Score Game Over")]
    public Text HighScoreGameOver;
    #endregion

    #region Current Score During Game Over
    public Text CurrentScoreGameOver;
    #endregion

    #region High Score Won
    public Text HighScoreGameWon;
    #endregion

    #region Current Score Won
    public Text CurrentScoreGameWon;
    #endregion

    #region Current Score Gameplay
    [Header("Current Score Gameplay")]
    public Text CurrentScoreGameplay;

    /// <summary>
    /// Cached in Start from CurrentScoreGameplay, so the pulse always scales relative to the
    /// original scale.
    /// </summary>
    private RectTransform _transformCurrentScoreGameplay;
    private Vector3 _scaleCurrentScoreGameplay;

    /// <summary>
    /// Turns on the pulse: ScaleTime is the length in seconds of each of the grow and shrink
    /// phases, and ScaleCurve maps progress 0..1 to a scale multiplier.
    /// </summary>
    public bool UseScale;
    public float ScaleTime = 0.25f;
    public AnimationCurve ScaleCurve = new AnimationCurve();

    /// <summary>
    /// How long the score stays enlarged after growing, before it also waits for the active
    /// displays to drop to zero.
    /// </summary>
    public float DelayAfterLastEntryBeforeScaleDown = 1f;
    #endregion

    #region Record
    [Header("Record")]
    public GameObject NewRecordGameOver;
    public GameObject NewRecordGameWon;
    #endregion

    #region Score Prefabs
    [Header("Score Prefabs")]
    public GameObject ScoreFloatingTextWordPrefab;
    public RectTransform ScoreFloatingTextTargetTransform;
    /// <summary>
    /// World-space offsets applied to a score text's start point and its end point at
    /// ScoreFloatingTextTargetTransform.
    /// </summary>
    public Vector3 ScoreFloatingTextOffsetEnd = Vector3.zero;
    public Vector3 ScoreFloatingTextOffsetStart = Vector3.zero;
    #endregion

    #region Level Stages
    [Header("Level Stages")]
    public GameObject LevelDotsRootRootObject;
    public GameObject LevelDotsRootObject;
    /// <summary>
    /// Level stage markers. Their count is the cycle length in SetLevelAreaNodesToLevelIndex, so
    /// the list must not be empty.
    /// </summary>
    public List<LevelAreaNode> LevelAreaNodeList = new List<LevelAreaNode>();
    #endregion

    #region Devops Roots

    [Header("Devops Roots")]
    public GameObject StarsLivesRootGameObject;
    public GameObject ZonesAreasRootGameObject;
    #endregion

    #region Awesome Text
    /// <summary>
    /// Lets other code mute the praise words on differences without affecting the perfect text.
    /// </summary>
    public bool CanSpawnDifferenceAwesomeTexts = true;
    #endregion

    #endregion

    #region Methods

    #region Editor Debugging

    /// <summary>
    /// Editor helper that replaces FloatingTextValues with a default set of localization keys.
    /// </summary>
    [ContextMenu("Reset Floaing Text Keys")]
    void ResetFloatingTextKeys()
    {
        FloatingTextValues = new List<string>()
        {
            "UI_gameplay_awesome",
            "UI_gameplay_great",
            "UI_gameplay_cool",
            "UI_gameplay_nice",
        };
    }

    #endregion


    #region Level Nodes

    /// <summary>
    /// Maps the level onto the node cycle. Nodes before the current one are filled, and only the
    /// current one gets a selected background. For example, with 5 nodes and level 7 the index is
    /// 2, so nodes 0 and 1 are filled and node 2 is selected; isThisActive also fills node 2, as on
    /// a win. An empty list makes the modulo throw DivideByZeroException.
    /// </summary>
    public void SetLevelAreaNodesToLevelIndex(int level, bool isThisActive)
    {
        int CurrentEffectiveIndex = level % LevelAreaNodeList.Count;

        for (int Idx = 0; Idx < LevelAreaNodeList.Count; Idx++)
        {
            if (Idx < CurrentEffectiveIndex)
            {
                LevelAreaNodeList[Idx].SetFillActive(true);
            }
            else
            {
                LevelAreaNodeList[Idx].SetFillActive(false);
            }

            LevelAreaNodeList[Idx].SetBGSelected(Idx == CurrentEffectiveIndex);
        }

        if (isThisActive)
        {
            LevelAreaNodeList[CurrentEffectiveIndex].SetFillActive(true);
        }

    }
    #endregion


    #region Floating Text Values
    /// <summary>
    /// Round-robin picker: it returns the key at the current index and advances the index. With 4
    /// keys, successive calls use 0, 1, 2, 3, 0. An empty list throws on the modulo.
    /// </summary>
    string GetFloatingTextValue()
    {
        int currentIndex = CurrentFloatingTextValueIndex;
        CurrentFloatingTextValueIndex = (CurrentFloatingTextValueIndex + 1) % FloatingTextValues.Count;

        return LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(FloatingTextValues[currentIndex], this);
    }
    #endregion

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // The original scale is cached before any listener is added, so no pulse can run with an
        // unset base scale.
        _transformCurrentScoreGameplay = CurrentScoreGameplay.rectTransform;
        _scaleCurrentScoreGameplay = _transformCurrentScoreGameplay.localScale;

        GameplayManager.Instance.OnCurrentLevelIndexChanged.AddListener(OnLevelNumberChangedListener);
        GameplayManager.Instance.OnPerfect.AddListener(OnPerfectListener);
        GameplayManager.Instance.OnProgressSetup.AddListener(OnProgressSetupListener);
        GameplayManager.Instance.OnProgressUpdate.AddListener(OnProgressUpdateListener);
        GameplayManager.Instance.OnReportDifferenceAchieved.AddListener(OnReportDifferenceAchievedListener);
        GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);


        GameLogic.Instance.OnStateChanged.AddListener(OnGameStateChanged);

        // Shows the stored best score before any OnMaxScoreChanged arrives.
        HighScoreMenuText.text = ScoreManager.Instance.MaxScore.ToString();

        ScoreManager.Instance.OnDisplayScoreChanged.AddListener(OnDisplayScoreChanged);
        ScoreManager.Instance.OnMaxScoreChanged.AddListener(OnMaxScoreChanged);
        ScoreManager.Instance.OnNewRecordReached.AddListener(OnNewRecordReached);
        ScoreManager.Instance.OnScoreAdded.AddListener(OnScoreAdded);

        ScoreManager.Instance.OnCurrentlyActiveDisplaysChanged.AddListener(OnCadChanged);

        GameplayManager.Instance.OnGameWon.AddListener(OnGameWon);
    }

    void OnGameWon(int passedLevelIndex)
    {
        SetLevelAreaNodesToLevelIndex(passedLevelIndex, true);
    }

    void OnScoreAdded(int scoreAmount, Vector2 pos)
    {
        // The score display counts up once this text reaches it.
        ScoreManager.Instance.ChangeDisplayCount(true);
        // The Vector2 position becomes the world start point with z = 0. The second
        // SpawnFloatingText overload then sends the text to the score target.
        SpawnFloatingText("+" + scoreAmount.ToString(), FloatingTextScreenMiddleRoot, ScoreFloatingTextWordPrefab, pos);
    }

    void OnNewRecordReached(bool isNewRecordReached)
    {
        NewRecordGameOver.SetActive(isNewRecordReached);
        NewRecordGameWon.SetActive(isNewRecordReached);
    }

    void OnDisplayScoreChanged(int newScore)
    {
        // One value feeds the gameplay, game-over and game-won score texts, so they never
        // disagree.
        CurrentScoreGameOver.text = CurrentScoreGameWon.text = CurrentScoreGameplay.text = newScore.ToString();

        // A score of zero, or UseScale off, only updates the text, so a reset never triggers the
        // pulse.
        if (UseScale && newScore > 0)
        {
            // Coroutines started by name can be stopped by name, so there is only one pulse at a
            // time. The new run resumes from tCurrent instead of snapping back to the start of the
            // curve.
            StopCoroutine("ScaleUpCRT");
            StartCoroutine("ScaleUpCRT");
        }
    }

    void OnCadChanged(int oldCount, int newCount)
    {
    }

    /// <summary>
    /// Signed progress of the pulse, shared between runs of ScaleUpCRT. A positive value is the
    /// fraction of the grow phase done; a negative value is minus the fraction of the shrink phase
    /// done.
    /// </summary>
    float tCurrent = 0f;

    /// <summary>
    /// Grows the score text along ScaleCurve, holds it, then plays the curve backwards. On a
    /// restart during shrinking at tCurrent -0.3, t becomes 0.7 × ScaleTime. Curve(0.7) then equals
    /// the shrink phase's Curve(1 − 0.3), so the scale continues without a jump. A restart while
    /// growing at 0.4 continues from 0.4. A restart after growing has finished skips straight to
    /// the hold.
    /// </summary>
    IEnumerator ScaleUpCRT()
    {
        float t = 0f;

        if (tCurrent < 0f)
        {
            tCurrent = 1f + tCurrent;
            t = tCurrent * ScaleTime;
        }
        else if (tCurrent > 0f)
        {
            t = tCurrent * ScaleTime;
        }

        while (t < ScaleTime)
        {
            _transformCurrentScoreGameplay.localScale = _scaleCurrentScoreGameplay * ScaleCurve.Evaluate(t / ScaleTime);
            t += Time.deltaTime;
            tCurrent = t / ScaleTime;
            yield return null;
        }

        _transformCurrentScoreGameplay.localScale = _scaleCurrentScoreGameplay * ScaleCurve.Evaluate(1f);

        yield return new WaitForSeconds(DelayAfterLastEntryBeforeScaleDown);

        // Keeps the text enlarged while ScoreManager reports score displays still active, such as
        // flying "+N" texts.
        while (ScoreManager.Instance.CurrentlyActiveDisplays > 0)
        {
            yield return null;
        }

        t = 0f;

        while (t < ScaleTime)
        {
            _transformCurrentScoreGameplay.localScale = _scaleCurrentScoreGameplay * ScaleCurve.Evaluate(1f - (t / ScaleTime));
            t += Time.deltaTime;
            tCurrent = -t / ScaleTime;
            yield return null;
        }


        // Snaps to Curve(0) so the last frame lands exactly on the resting scale.
        _transformCurrentScoreGameplay.localScale = _scaleCurrentScoreGameplay * ScaleCurve.Evaluate(0f);
    }

    void OnMaxScoreChanged(int maxScore)
    {
        HighScoreMenuText.text = HighScoreGameWon.text = HighScoreGameOver.text = maxScore.ToString();
    }

    /// <summary>
    /// Hides the lives and the level dots only in the menu. In every other state they are shown,
    /// and the activeSelf check skips redundant SetActive calls.
    /// </summary>
    void OnGameStateChanged(State oldState, State newState)
    {
        if (newState is GameStateMenu)
        {
            LivesGameObject.SetActive(false);
            LevelDotsRootObject.SetActive(false);
        }
        else
        {
            if (!LivesGameObject.activeSelf)
            {
                LivesGameObject.SetActive(true);
            }

            if (!LevelDotsRootObject.activeSelf)
            {
                LevelDotsRootObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Walks the icons from the last one with a separate counter. With 3 icons and newLives 2,
    /// icons 2 and 1 keep the normal colour and icon 0 gets LifeLostColor. At 0 lives every icon is
    /// lost.
    /// </summary>
    void OnLivesChanged(int oldLives, int newLives)
    {
        int LivesLoopCounter = 0;
        for (int Idx = LivesImageList.Count - 1; Idx >= 0; Idx--)
        {
            LivesImageList[Idx].color = LivesLoopCounter >= newLives ? LifeLostColor : LifeNormalColor;
            LivesLoopCounter++;
        }
    }

    /// <summary>
    /// The text treats values as fractions. A minValue of 0.25 shows "25%", and FloorToInt turns
    /// 0.999 into "99%".
    /// </summary>
    void OnProgressSetupListener(float minValue, float maxValue)
    {
        if (ProgressSlider != null)
        {
            ProgressSlider.minValue = minValue;
            ProgressSlider.maxValue = maxValue;
            ProgressSlider.value = minValue;
        }

        if (ProgressText != null)
        {
            ProgressText.text = Mathf.FloorToInt(minValue * 100f).ToString() + "%";
        }
    }

    void OnProgressUpdateListener(float currentValue, float maxValue)
    {
        // Progress only moves forward, so a report at or below the slider's value is ignored.
        // Without a slider the text is never updated here.
        if (ProgressSlider != null && currentValue > ProgressSlider.value)
        {
            ProgressSlider.value = currentValue;

            if (ProgressText != null)
            {
                ProgressText.text = Mathf.FloorToInt(currentValue * 100f).ToString() + "%";
            }
        }
    }

    void OnReportDifferenceAchievedListener()
    {
        // Praise words are suppressed during the tutorial and while CanSpawnDifferenceAwesomeTexts
        // is off.
        if (CanSpawnDifferenceAwesomeTexts && (!GameplayManager.Instance.IsPlayingTutorial))
        {
            SpawnFloatingText(GetFloatingTextValue(), FloatingTextScreenMiddleRoot);
        }
    }

    public void OnPerfectListener()
    {
        if (!GameplayManager.Instance.IsPlayingTutorial)
        {
            SpawnFloatingText(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(FloatingTextValuePerfect, this), FloatingTextScreenMiddleRoot);
        }
    }

    /// <summary>
    /// Spawns a word under root and then zeroes its local position, so it starts at the root's
    /// pivot whatever position Instantiate placed it at. The prefab needs a FloatingText component
    /// with a Text reference. The component is enabled only after its text is set.
    /// </summary>
    public void SpawnFloatingText(string text, RectTransform root, GameObject overridePrefab = null)
    {
        GameObject PrefabToUse = FloatingTextWordPrefab;

        if (overridePrefab != null)
        {
            PrefabToUse = overridePrefab;
        }

        FloatingText CurrentMoveableTextInstance = Instantiate(
            PrefabToUse, root.anchoredPosition, Quaternion.identity, root).GetComponent<FloatingText>();
        CurrentMoveableTextInstance.GetComponent<RectTransform>().localPosition = Vector3.zero;

        CurrentMoveableTextInstance.Text.text = text;

        CurrentMoveableTextInstance.enabled = true;

    }

    /// <summary>
    /// Score variant: it starts at the world position startPos + ScoreFloatingTextOffsetStart. Its
    /// end point is overridden to the score target's world position plus
    /// ScoreFloatingTextOffsetEnd, so the text flies to the score counter.
    /// </summary>
    public void SpawnFloatingText(string text, RectTransform root, GameObject overridePrefab, Vector3 startPos)
    {
        GameObject PrefabToUse = FloatingTextWordPrefab;

        if (overridePrefab != null)
        {
            PrefabToUse = overridePrefab;
        }

        FloatingText CurrentMoveableTextInstance = Instantiate(
            PrefabToUse, startPos + ScoreFloatingTextOffsetStart, Quaternion.identity, root).GetComponent<FloatingText>();

        CurrentMoveableTextInstance.Text.text = text;

        CurrentMoveableTextInstance.ShouldOverrideEndPosition = true;
        CurrentMoveableTextInstance.OverrideEndPosition = ScoreFloatingTextTargetTransform.position + ScoreFloatingTextOffsetEnd;

        CurrentMoveableTextInstance.enabled = true;
    }

    /// <summary>
    /// Level indices are zero-based, so the label shows level + 1. A bonus level shows (level + 1)
    /// divided by BonusLevelMod: level 9 with BonusLevelMod 5 reads 2. The prefix is also
    /// re-localized on every change.
    /// </summary>
    void OnLevelNumberChangedListener(int level)
    {
        if (GameplayManager.Instance.IsBonusLevel)
        {
            LevelPrefixText.text = LevelPrefixTextGameOver.text = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(PrefixTextBonusLevelKey, this);

            LevelText.text = LevelTextGameOver.text = ((level + 1) / GameplayManager.Instance.BonusLevelMod).ToString();
        }
        else
        {
            LevelPrefixText.text = LevelPrefixTextGameOver.text = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(PrefixTextLevelKey, this);
            LevelText.text = LevelTextGameOver.text = (level + 1).ToString();
        }

        SetLevelAreaNodesToLevelIndex(level, false);
    }
    #endregion
}
