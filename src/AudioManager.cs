/*
 * Plays game audio: music, one-shot effects and a looping clay-deformation sound. Start subscribes
 * to GameplayManager events. Session, level and life events map to effects, while deformation
 * start and end map to fades of the loop. The loop is paused rather than stopped, so it can
 * resume. Its pitch steps through semitone offsets, either on each deformation start or on a
 * timer, and a slider value scales every volume and is saved in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;
    public static AudioManager Instance
    {
        get
        {
            // Falls back to a scene search when the instance is read before Awake has set it.
            if (_instance == null)
            {
                _instance = FindObjectOfType<AudioManager>();
            }

            return _instance;
        }
    }

    string PPKey_Volume = "PPKey_Volume";

    public AudioSource AudioSourceMusic;
    public AudioSource AudioSourceEffects;
    public AudioSource AudioSourceClayDeformationLoop;
    public float DeformationVolumeFadeTime = 0.25f;
    public AnimationCurve DeformationVolumeCurve;

    /// <summary>
    /// This is 2 to the power 1/12, one equal-tempered semitone; offset 7 gives a pitch of about
    /// 1.498.
    /// </summary>
    public float SemitonePitchChange = 1.0594631f;
    public float TimePerSemitone = 0.5f;
    /// <summary>
    /// Pitch offsets in semitones, rising to 7 and back down, walked in order and wrapping at the
    /// end.
    /// </summary>
    public List<int> SemitoneOffsets = new List<int> { 0, 2, 4, 5, 7, 5, 4, 2};

    public bool ChangePitchOnNewStart = true;
    public int CurrentPitchIndex = 0;

    public float MinAudioChangeTime = 0.5f;

    [Header("Runtime")]
    public float LastAudioChangeTime = -1f;

    public float EffectsVolumeDefault = 1f;
    public AudioSFXData SFXSessionStart;
    public AudioSFXData SFXGameStart;
    public AudioSFXData SFXGameOver;
    public AudioSFXData SFXGameWon;
    public AudioSFXData SFXGameWonPerfect;
    public AudioSFXData SFXDifferenceProgress;
    public AudioSFXData SFXOnLifeLost;


    [Header("Runtime")]
    public float SliderVolume = 1f;
    public float MusicVolumeCached;
    float _lastSavedVolume;
    public float MaxClayDeformationVolumeInitial;
    public float MaxClayDeformationVolumeCurrent;
    bool _didPlayDeformation = false;
    public bool IsPlayingDef = false;

    //Semitone Ease methods
    IEnumerator SemitoneCRT()
    {
        // Runs forever, and only when ChangePitchOnNewStart is off, changing pitch every
        // TimePerSemitone seconds whether or not the loop is audible.
        int currentIndex = 0;

        WaitForSeconds wfs = new WaitForSeconds(TimePerSemitone);

        while (true)
        {
            AudioSourceClayDeformationLoop.pitch = Mathf.Pow(SemitonePitchChange, SemitoneOffsets[currentIndex]);
            yield return wfs;
            currentIndex = (currentIndex + 1) % SemitoneOffsets.Count;
        }
    }

    //Volume methods
    public void ChangeVolume(float newValue)
    {
        SliderVolume = newValue;
        // Scales from the cached inspector values rather than the current volumes, so repeated
        // slider moves don't compound.
        AudioSourceMusic.volume = MusicVolumeCached * SliderVolume;
        MaxClayDeformationVolumeCurrent = MaxClayDeformationVolumeInitial * SliderVolume;
        AudioSourceClayDeformationLoop.volume = MaxClayDeformationVolumeCurrent;
    }

    public void SaveVolume()
    {
        // Skips the write when the value already matches the last one saved or loaded.
        if (_lastSavedVolume != SliderVolume)
        {
            PlayerPrefs.SetFloat(PPKey_Volume, SliderVolume);
            _lastSavedVolume = SliderVolume;
        }
    }

    public void LoadVolume()
    {
        // Defaults to 0.5 when nothing is stored. Recording the loaded value as saved keeps a
        // later SaveVolume with no change from writing.
        ChangeVolume(_lastSavedVolume = PlayerPrefs.GetFloat(PPKey_Volume, 0.5f));
    }

    private void Awake()
    {
        _instance = this;
        // Captured before any ChangeVolume call so it holds the unscaled music level.
        MusicVolumeCached = AudioSourceMusic.volume;

        if (!ChangePitchOnNewStart)
        {
            StartCoroutine("SemitoneCRT");
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        GameplayManager.Instance.OnSessionStart.AddListener(OnSessionStart);
        GameplayManager.Instance.OnGameStart.AddListener(OnGameStart);
        GameplayManager.Instance.OnGameOver.AddListener(OnGameOver);
        GameplayManager.Instance.OnGameWon.AddListener(OnGameWon);

        GameplayManager.Instance.OnClayDeformationStart.AddListener(StartClayDeformationLoop);
        GameplayManager.Instance.OnClayDeformationEnd.AddListener(EndClayDeformationLoop);

        GameplayManager.Instance.OnPreGameOver.AddListener(EndClayDeformationLoopInstant);
        GameplayManager.Instance.OnPreGameWon.AddListener(EndClayDeformationLoopInstant);

        GameplayManager.Instance.OnReportDifferenceAchieved.AddListener(OnReportDifferenceAchieved);
        GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);

    }

    //Clay Deformation Audio methods
    void StartClayDeformationLoop()
    {
        StopCoroutine("DeformationFadeOutCRT");

        if(ChangePitchOnNewStart)
        {
            float curTime = Time.realtimeSinceStartup;
            // Allows at most one pitch change per MinAudioChangeTime real seconds. With 0.5, a
            // last change at 10.0 and now at 10.3, 9.8 is not above 10.0, so the pitch stays.
            if((curTime - MinAudioChangeTime) > LastAudioChangeTime)
            {
                LastAudioChangeTime = curTime;
                AudioSourceClayDeformationLoop.pitch = Mathf.Pow(SemitonePitchChange, SemitoneOffsets[CurrentPitchIndex]);
                CurrentPitchIndex = (CurrentPitchIndex + 1) % SemitoneOffsets.Count;
            }
        }

        // The first start calls Play; later starts call UnPause, because the end methods pause the
        // loop and it should continue where it stopped.
        if (!_didPlayDeformation)
        {
            _didPlayDeformation = true;
            AudioSourceClayDeformationLoop.Play();
        }
        else
        {
            AudioSourceClayDeformationLoop.UnPause();
        }
        
        // Fades from the current volume, so a start during a fade-out rises from wherever the fade
        // left it.
        StartCoroutine("DeformationFadeInCRT"); 
    }


    void EndClayDeformationLoop()
    {
        // Coroutines started by string can be stopped by name, and restarting the fade-out makes
        // it begin from the current volume.
        StopCoroutine("DeformationFadeInCRT");
        StopCoroutine("DeformationFadeOutCRT");
        StartCoroutine("DeformationFadeOutCRT");
    }

    void EndClayDeformationLoopInstant()
    {
        StopCoroutine("DeformationFadeInCRT");
        StopCoroutine("DeformationFadeOutCRT");
        // Hooked to the pre-game-over and pre-win events, giving immediate silence instead of a
        // fade.
        AudioSourceClayDeformationLoop.volume = 0f;
        AudioSourceClayDeformationLoop.Pause();
    }

    IEnumerator DeformationFadeInCRT()
    {
        float t = 0;
        float startVolume = AudioSourceClayDeformationLoop.volume;
        float endVolume = MaxClayDeformationVolumeCurrent;

        // A zero fade time skips the loop and jumps straight to the end volume. The curve maps
        // normalized time to the blend between the start and end volumes.
        while (t < DeformationVolumeFadeTime)
        {
            float t2 = t / DeformationVolumeFadeTime;
            AudioSourceClayDeformationLoop.volume = Mathf.Lerp(startVolume, endVolume, DeformationVolumeCurve.Evaluate(t2));
            t += Time.deltaTime;
            yield return null;
        }

        // Assigned after the loop because t on the last frame stops short of 1.
        AudioSourceClayDeformationLoop.volume = endVolume;
    }

    IEnumerator DeformationFadeOutCRT()
    {
        float t = 0;
        float startVolume = AudioSourceClayDeformationLoop.volume;
        float endVolume = 0f;

        while (t < DeformationVolumeFadeTime)
        {
            float t2 = t / DeformationVolumeFadeTime;
            AudioSourceClayDeformationLoop.volume = Mathf.Lerp(startVolume, endVolume, DeformationVolumeCurve.Evaluate(t2));
            t += Time.deltaTime;
            yield return null;
        }

        AudioSourceClayDeformationLoop.volume = endVolume;
        AudioSourceClayDeformationLoop.Pause();
    }

    //Gameplay audio methods
    void OnLivesChanged(int oldLives, int newLives)
    {
        // Plays only when lives drop and at least one remains, so losing the last life makes no
        // sound here.
        if(newLives < oldLives && newLives > 0)
        {
            SFXOnLifeLost.Play();
        }
        
    }

    void OnReportDifferenceAchieved()
    {
        PlayAudioSFXData(SFXDifferenceProgress);
    }

    void OnSessionStart()
    {
        PlayAudioSFXData(SFXSessionStart);
    }

    void OnGameStart(int levelIndex)
    {
        PlayAudioSFXData(SFXGameStart);
    }

    void OnGameOver(int levelIndex)
    {
        PlayAudioSFXData(SFXGameOver);
    }

    void OnGameWon(int levelIndex)
    {
        if(GameplayManager.Instance.IsLastWinPerfect())
            PlayAudioSFXData(SFXGameWonPerfect);
        else
            PlayAudioSFXData(SFXGameWon);
    }

    public void PlayAudioSFXData(AudioSFXData data)
    {
        if(data == null)
        {
            Debug.LogWarning("Data is null");
            return;
        }

        if(data.Clip == null)
        {
            Debug.LogWarning("Data.clip is null");
            return;
        }

        float volume = EffectsVolumeDefault;

        // An OverrideVolume of -1 or below means the default is used. The final volume is scaled
        // by the slider, so an override of 0.6 with the slider at 0.5 plays at 0.3.
        if (data.OverrideVolume > -1)
            volume = data.OverrideVolume;

        AudioSourceEffects.PlayOneShot(data.Clip, volume * SliderVolume);
    }
}
