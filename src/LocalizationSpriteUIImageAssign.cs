/*
 * Keeps a UI Image's sprite in step with the current language, fetching the sprite for ContentKey
 * from LocalizationRuntimeManager. Each enable refreshes the sprite if the language changed since
 * the last assignment. Only the first enable subscribes to language-change events, so the listener
 * stays registered through disables and is removed only on destroy, and only if the manager still
 * exists. LastLanguageIndexAssigned ensures each language index loads the sprite once, whether the
 * change arrives through an event or an enable.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LocalizationSpriteUIImageAssign : MonoBehaviour
{
    [Header("Edit Time")]
    public string ContentKey;

    public Image Image;

    [Header("Runtime")]
    public int LastLanguageIndexAssigned = -1;

    private bool _didFirstEnable = false;

    private void Reset()
    {
        Image = GetComponent<Image>();
    }

    public void SetupKeyAndLocalize(string newKey)
    {
        ContentKey = newKey;
        // The index is recorded first so a later enable or event for the same language skips the
        // reload, while the new key is still applied at once.
        LastLanguageIndexAssigned = LocalizationRuntimeManager.Instance.CurrentLanugageIndex;
        UpdateContent();
    }

    private void UpdateContent()
    {
        Image.sprite = LocalizationRuntimeManager.Instance.GetCurrentLanguageSpriteForKey(ContentKey);
    }

    private void OnEnable()
    {
        OnLanguageChangedListener(-1, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);

        //NOTE: the flag is set here so OnDestroy doesn't try
        //  to remove the listener before any OnEnable has happened.
        if (!_didFirstEnable)
        {
            _didFirstEnable = true;
            LocalizationRuntimeManager.Instance.OnLanguageChanged.AddListener(OnLanguageChangedListener);
        }
    }

    private void OnLanguageChangedListener(int lastLanguageID, int newLanguageID)
    {
        if (enabled && LastLanguageIndexAssigned != newLanguageID) //only update if enabled, and only one language update per language change
        {
            LastLanguageIndexAssigned = newLanguageID;
            UpdateContent();
        }
    }

    private void OnDestroy()
    {
        if (_didFirstEnable && LocalizationRuntimeManager.HasRawInstance)
        {
            LocalizationRuntimeManager.Instance.OnLanguageChanged.RemoveListener(OnLanguageChangedListener);
        }
    }
}
