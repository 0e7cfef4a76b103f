/*
 * Keeps a single persistent manager that holds, per language index, a dictionary of key-value
 * strings and a loaded flag, filled on demand from LocalizationDataManager.LoadLanguage. Awake
 * sizes those lists to the configured language count and applies the saved language. SetLanguage
 * loads a language's data on first use, saves the choice, then raises OnLanguageChanged with the
 * old and new indexes. Lookups return the key itself when the index is invalid, the language isn't
 * loaded, or the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationRuntimeManager : MonoBehaviour
{
    private static LocalizationRuntimeManager _instance;

    public SafeEvent<int, int> OnLanguageChanged = new SafeEvent<int, int>();

    /// <summary>
    /// Data and IsDataLoadedList run in parallel by language index. Both are sized once in
    /// InitializeLoad, and a language's empty dictionary is replaced when it loads.
    /// </summary>
    public List<Dictionary<string, string>> Data = new List<Dictionary<string, string>>();
    public List<bool> IsDataLoadedList = new List<bool>();

    /// <summary>
    /// Stays -1 until the first SetLanguage, which makes that first call always differ from the
    /// requested index.
    /// </summary>
    public int CurrentLanugageIndex = -1;

    public int LanguageCount = 0;

    private int _steamLanguageIndex = 1;
    private int _loadedLanguageIndex = -1;

    private bool _didInitialize;

    /// <summary>
    /// The first manager to wake becomes the instance; any later one destroys its GameObject and
    /// returns before initializing.
    /// </summary>
    private void Awake()
    {
        if(_instance == null)
        {
            _instance = this;
        }
        if (_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        InitializeLoad();
    }

    public static bool HasRawInstance => _instance != null;

    /// <summary>
    /// A manager created here has its Awake run during AddComponent, so it registers itself and
    /// loads the saved language before it is returned.
    /// </summary>
    public static LocalizationRuntimeManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<LocalizationRuntimeManager>();
                if (_instance == null) {
                    _instance = new GameObject("LocalizationRuntimeManager_FORCED").AddComponent<LocalizationRuntimeManager>();
                }
            }
            return _instance;
        }
    }

    public string GetCurrentLanguageID() {
        return LocalizationDataManager.Instance.GetLanguageDataForIndex(CurrentLanugageIndex).LanguageID;
    }

    public int SteamLanguageIndex => _steamLanguageIndex;
    public int LoadedLanguageIndex => _loadedLanguageIndex;

    /// <summary>
    /// Runs once; the lists take the language count read at this point, and languages added to the
    /// data manager later are not covered.
    /// </summary>
    public void InitializeLoad()
    {
        if(!_didInitialize)
        {
            _didInitialize = true;

            var dataList = LocalizationDataManager.Instance.LanguageDataList;
            LanguageCount = dataList.Count;
            for (int i = 0; i < LanguageCount; i++)
            {
                IsDataLoadedList.Add(false);
                Data.Add(new Dictionary<string, string>());
            }

            LoadLanguage();
        }
    }

    /// <summary>
    /// A language that is already loaded is logged and kept, never reloaded.
    /// </summary>
    public void LoadEntireLanguageData(int languageIndex) {
        if(IsDataLoadedList[languageIndex]) {
            Debug.LogError("Language at index " + languageIndex + " already loaded, returning");
        } else { 
            Data[languageIndex] = LocalizationDataManager.Instance.LoadLanguage(languageIndex);
            IsDataLoadedList[languageIndex] = true;
        }
    }

    public void LoadLanguage() {
        string language = PlayerPrefs.GetString("language", string.Empty);

        // Starts at the saved language, or index 0 when none is saved; because
        // CurrentLanugageIndex begins at -1, this load, save and event always run.
        SetLanguage(language == string.Empty ? 0 : LocalizationDataManager.Instance.GetIndexForLanguageID(language));
    }

    public void SaveLanguage() {
        SaveLoadManager.Save("language", LocalizationDataManager.Instance.GetLanguageDataForIndex(CurrentLanugageIndex).LanguageID);
    }

    /// <summary>
    /// The index must be within 0..LanguageCount-1, since it indexes IsDataLoadedList directly. The
    /// same index does nothing. Data is loaded before the event so listeners read values in the new
    /// language.
    /// </summary>
    public void SetLanguage(int index) {
        int lastLanguageIndex = CurrentLanugageIndex;

        if(lastLanguageIndex != index) {
            CurrentLanugageIndex = index;

            if(!IsDataLoadedList[CurrentLanugageIndex]) {
                LoadEntireLanguageData(CurrentLanugageIndex);
            }
            SaveLanguage();

            OnLanguageChanged.Invoke(lastLanguageIndex, CurrentLanugageIndex);
        }
    }

    public void SetLanguage(string languageID) {
        SetLanguage(LocalizationDataManager.Instance.GetIndexForLanguageID(languageID));
    }

    public void SetNextLanguage() {
        // With LanguageCount 3, next from 2 gives 0, and previous from 0 gives (0 - 1 + 3) % 3 =
        // 2. LanguageCount is added because C#'s % keeps the sign of the dividend.
        SetLanguage((CurrentLanugageIndex + 1) % LanguageCount);
    }

    public void SetPrevLanguage() {
        SetLanguage((CurrentLanugageIndex - 1 + LanguageCount) % LanguageCount);
    }

    public LanguageFontData GetNativeLanguageFontAssetForIndex(int languageIndex) {
        return LocalizationDataManager.Instance.GetNativeFontAsset(languageIndex);
    }

    /// <summary>
    /// A fontIndex of -1 yields the language's first font, or the default font asset when that
    /// language lists none.
    /// </summary>
    public LanguageFontData GetCurrentLanguageFontAsset(int fontIndex = -1) {
        return LocalizationDataManager.Instance.GetFontAsset(CurrentLanugageIndex, fontIndex);
    }

    /// <summary>
    /// val starts as the key for the not-loaded path. TryGetValue resets it on a miss, so the miss
    /// path returns key explicitly, without logging.
    /// </summary>
    public string GetCurrentLanguageValueForKey(string key, UnityEngine.Object source = null) {
        string val = key;

        if(CurrentLanugageIndex >= 0 && CurrentLanugageIndex < LanguageCount) {
            if(!IsDataLoadedList[CurrentLanugageIndex]) {
                Debug.LogError($"Language at current index {CurrentLanugageIndex} is not loaded, returning key, click for source", source);
                return val;
            }

            if(Data[CurrentLanugageIndex].TryGetValue(key, out val)) {
                return val;
            }
            return key;
        } else {
            Debug.LogError($"Invalid current language index = {CurrentLanugageIndex} Data.Count = {LanguageCount}, returning key, click for source", source);
            return key;
        }
    }

    /// <summary>
    /// Calls with only key and source bind to the overload above, so this one runs only with extra
    /// arguments. A found value such as "Score {0}" with 5 gives "Score 5"; a missing key is logged
    /// and returned unformatted.
    /// </summary>
    public string GetCurrentLanguageValueForKey(string key, UnityEngine.Object source = null, params object[] parameters) {
        string val = key;

        if(CurrentLanugageIndex >= 0 && CurrentLanugageIndex < LanguageCount) {
            if(!IsDataLoadedList[CurrentLanugageIndex]) {
                Debug.LogError($"Language at current index {CurrentLanugageIndex} is not loaded, returning key, returning key, click for source", source);
                return val;
            }

            if(Data[CurrentLanugageIndex].TryGetValue(key, out val)) {
                return string.Format(val, parameters);
            } else {
                Debug.LogError($"Value not found for language index {CurrentLanugageIndex} and key \"{key}\", returning key, click for source", source);
                return key;
            }
        } else {
            Debug.LogError($"Invalid current language index = {CurrentLanugageIndex} Data.Count = {LanguageCount}, returning key, click for source", source);
            return key;
        }
    }

    /// <summary>
    /// An out-of-range index gives the default sprite without asking the data manager. An unknown
    /// key falls back to the same sprite inside GetSpriteForIndex.
    /// </summary>
    public Sprite GetCurrentLanguageSpriteForKey(string key) {
        if(CurrentLanugageIndex >= 0 && CurrentLanugageIndex < LanguageCount) {
            return LocalizationDataManager.Instance.GetSpriteForIndex(key, CurrentLanugageIndex);
        } else {
            Debug.LogError($"Invalid current language index = {CurrentLanugageIndex} Data.Count = {LanguageCount}");
            return LocalizationDataManager.Instance.DefaultLocalizationSprite;
        }
    }

    /// <summary>
    /// An invalid index is logged by GetLanguageDataForIndex, which then returns the first
    /// language's name.
    /// </summary>
    public string GetNativeLanguageNameForIndex(int index) { 
        return LocalizationDataManager.Instance.GetLanguageDataForIndex(index).NativeLanguageName;
    }
}
