using UnityEngine;

public static class SaveLoadManager {
    /// <summary>
    /// Stores the value persistently under the key.
    /// </summary>
    public static void Save(string key, string value) {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }
}
