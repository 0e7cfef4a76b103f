using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/Localization/LocalizationDataManager", fileName = "LocalizationDataManager")]
public class LocalizationDataManager : ScriptableObject {
    public static string ResourcePath = "LocalizationDataManager";
    [System.Serializable]
    public class LanguageData {
        public string LanguageID;
        public string RootFolderLocation;
        public string NativeLanguageName;
        public List<LanguageFontData> FontDataAssetList = new List<LanguageFontData>();
        public int NativeFontIndex = 0;
    }

    private static LocalizationDataManager _instance;

    public Sprite DefaultLocalizationSprite;
    [Header("Edit Time")]
    public List<LanguageData> LanguageDataList = new List<LanguageData>();
    [Header("Edit Time - Sprite Data")]
    public List<LocalizationSpriteData> LanguageSpriteData = new List<LocalizationSpriteData>();
    private Dictionary<string, int> LanguageSpriteDataKeyToIndex = new Dictionary<string, int>();

    [Space]
    public LanguageFontData DefaultFontAsset = new LanguageFontData();

    [Space]
    public LanguageFontData DefaultInputKeyFontAsset = new LanguageFontData();

    [Header("Special Delimiters - Do not edit!")]
    public string PureContentDelimiter = ";;";
    public string[] ContentDelimiter = new string[] { ";;" };
    public char CommentCharacter = '#';
    public string NewlineToken = "_newline_";

    [Header("Flags")]
    public bool LogDuplicateKeys = true;
    public bool LogInvalidDelimiterLine = true;
    public bool LogInvalidNoDelimiterLine = true;
    public bool DoLogToConsole = true;
    public bool DoLogLoadingProblemsToTempFile = true;
    private List<string> _logProblems = new List<string>();

    [Header("Rebuild Time")]
    public int LanguageCount = 0;
    private Dictionary<string, int> LanguageIDToDataIndex = new Dictionary<string, int>();

    private void Awake() {
    }

    public static LocalizationDataManager Instance {
        get {
            if (_instance == null) {
                LoadInstance();
            }

            if (_instance == null) {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }

    private static void LoadInstance() {
        _instance = (LocalizationDataManager)Resources.Load(ResourcePath);
        _instance.Initialize();
    }

    public int GetIndexForLanguageID(string languageID) {
        int index = -1;
        if (LanguageIDToDataIndex.TryGetValue(languageID, out index)) {
            return index;
        }

        Debug.LogError($"Error - LocalizationDataManager - unknown language id \"{languageID}\"");
        return 0;
    }

    public LanguageData GetLanguageDataForID(string languageID) {
        int index = -1;
        if (LanguageIDToDataIndex.TryGetValue(languageID, out index)) {
            return LanguageDataList[index];
        }

        Debug.LogError($"Error - LocalizationDataManager - unknown language id \"{languageID}\"");
        return LanguageDataList[0];
    }

    public LanguageData GetLanguageDataForIndex(int index) {
        if (index >= 0 && index < LanguageCount) {
            return LanguageDataList[index];
        }

        Debug.LogError($"Error - LocalizationDataManager - Invalid index {index} language count = {LanguageCount}");
        return LanguageDataList[0];
    }

    public LanguageFontData GetNativeFontAsset(int languageIndex) {
        LanguageData languageData = GetLanguageDataForIndex(languageIndex);

        return languageData.FontDataAssetList[languageData.NativeFontIndex];
    }

    public LanguageFontData GetFontAsset(int languageIndex, int fontIndex) {
        LanguageData languageData = GetLanguageDataForIndex(languageIndex);

        int count = languageData.FontDataAssetList.Count;
        if (fontIndex < 0) {
            if (count > 0) {
                return languageData.FontDataAssetList[0];
            } else {
                return DefaultFontAsset;
            }
        } else if (fontIndex < count) {
            return languageData.FontDataAssetList[fontIndex];
        }

        Debug.LogError($"Invalid font index {fontIndex} for language index {languageIndex}, returning default");
        return DefaultFontAsset;
    }

    private void Initialize() {
        ReloadData();
    }

    public void ReloadData() {
        LanguageIDToDataIndex.Clear();
        LanguageCount = LanguageDataList.Count;
        for (int i = 0; i < LanguageCount; i++) {
            LanguageData ld = LanguageDataList[i];
            LanguageIDToDataIndex.Add(ld.LanguageID, i);
        }

        LanguageSpriteDataKeyToIndex.Clear();
        {
            int count = LanguageSpriteData.Count;
            for (int i = 0; i < count; i++) {
                LanguageSpriteDataKeyToIndex.Add(LanguageSpriteData[i].Key, i);
            }
        }
    }

    public Sprite GetSpriteForIndex(string key, int languageIndex) {
        string languageID = GetLanguageDataForIndex(languageIndex).LanguageID;

        int index = -1;
        if (LanguageSpriteDataKeyToIndex.TryGetValue(key, out index)) {
            return LanguageSpriteData[index].GetSprite(languageID);
        }
        Debug.LogError($"No sprite found for key \"{key}\" and language id \"{languageID}\", returning default sprite");
        return DefaultLocalizationSprite;
    }

    private static readonly string[] NewlineSplit = { "\r\n", "\r", "\n" };
    public Dictionary<string, string> LoadLanguage(int languageIndex) {
        TextAsset[] textAssetArray = Resources.LoadAll<TextAsset>(GetLanguageDataForIndex(languageIndex).RootFolderLocation);
        Dictionary<string, string> keyValueDict = new Dictionary<string, string>();

        if (DoLogLoadingProblemsToTempFile) {
            _logProblems.Clear();
        }

        string[] localContentDelimiter = ContentDelimiter;
        char localCommentCharacter = CommentCharacter;
        for (int fileCount = 0; fileCount < textAssetArray.Length; fileCount++) {
            TextAsset textAsset = textAssetArray[fileCount];

            string[] lineArray = textAssetArray[fileCount].text.Split(NewlineSplit, System.StringSplitOptions.None);

            for (int lineCount = 0; lineCount < lineArray.Length; lineCount++) {
                string currentContent = lineArray[lineCount];

                if (string.IsNullOrEmpty(currentContent) || currentContent[0] == localCommentCharacter) {
                    // comment, continue
                } else {
                    // content line
                    if (currentContent.Contains(localContentDelimiter[0])) {
                        string[] localTuple = currentContent.Split(localContentDelimiter, System.StringSplitOptions.RemoveEmptyEntries);
                        if (localTuple.Length == 2) {
                            string key = localTuple[0].Trim();
                            string assignedValue = localTuple[1].Trim();
                            string foundValue = string.Empty;

                            if (keyValueDict.TryGetValue(key, out foundValue)) {
                                if (LogDuplicateKeys) {
                                    // warning
                                    if (DoLogToConsole) {
                                        Debug.LogError("Warning line in file " + textAsset.name + "\" line " + (lineCount + 1) + " \"" + currentContent + "\"" + "\nKey = \"" + key + "\" already present with value = \"" + foundValue + "\" new value = \"" + assignedValue + "\"");
                                    }
                                }
                            } else {
                                assignedValue = assignedValue.Replace(NewlineToken, System.Environment.NewLine);
                                keyValueDict.Add(key, assignedValue);
                            }
                        } else {
                            // error
                            if (LogInvalidDelimiterLine) {
                                if (DoLogToConsole) {
                                    Debug.LogError("Invalid line in file " + textAsset.name + "\" line " + (lineCount + 1) + " \"" + currentContent + "\"" + "\nwrong amount of delimited (by \"" + localContentDelimiter[0] + "\"content = " + localTuple.Length);
                                }
                            }
                        }
                    } else {
                        // error
                        if (LogInvalidNoDelimiterLine) {
                            if (DoLogToConsole) {
                                Debug.LogError("Invalid line in file " + textAsset.name + "\" line " + (lineCount + 1) + " \"" + currentContent + "\"" + "\nnot a comment (" + localCommentCharacter + ") nor a delimited line (" + localContentDelimiter[0] + ")");
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < textAssetArray.Length; i++) {
            Resources.UnloadAsset(textAssetArray[i]);
            textAssetArray[i] = null;
        }
        textAssetArray = null;

        return keyValueDict;
    }
}
