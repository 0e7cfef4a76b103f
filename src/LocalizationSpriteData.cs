using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/Localization/LocalizationSpriteData", fileName = "LocalizationSpriteData")]
public class LocalizationSpriteData : ScriptableObject
{
    [System.Serializable]
    public class LanguageSpriteData
    {
        public string LanguageID;
        public Sprite Sprite;
    }

    public string Key;
    public List<LanguageSpriteData> LanguageSpriteDataList = new List<LanguageSpriteData>();

    /// <summary>
    /// Matches by exact, case-sensitive ID. If nothing matches, it logs an error and returns the
    /// first entry's sprite, or the default sprite when the list is empty.
    /// </summary>
    public Sprite GetSprite(string languageID)
    {
        for (int i = 0; i < LanguageSpriteDataList.Count; i++)
        {
            if (LanguageSpriteDataList[i].LanguageID.Equals(languageID))
            {
                return LanguageSpriteDataList[i].Sprite;
            }
        }

        Debug.LogError("No sprite found for language \"" + languageID + "\" in asset " + name, this);
        return LanguageSpriteDataList.Count > 0 ? LanguageSpriteDataList[0].Sprite : LocalizationDataManager.Instance.DefaultLocalizationSprite; //default to first language anyway
    }
}
