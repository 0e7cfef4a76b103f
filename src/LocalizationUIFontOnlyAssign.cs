/*
 * Switches a TextMeshPro text's font, and if one is given its shared material, to the current
 * language's font for FontIndex, leaving the text itself untouched. When
 * ShouldSubscribeAndSetupInEnable is set, each enable refreshes the font if the language index
 * differs from LastLanguageIndexAssigned, and the first enable subscribes to language changes,
 * with the listener removed on destroy. With the flag cleared, nothing runs until ForceUpdate is
 * called.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizationUIFontOnlyAssign : MonoBehaviour
{
    public TextMeshProUGUI Text;

    [Header("Font index of -1 is default")]
    public int FontIndex = -1;

    [Header("FLAGS")]
    public bool ShouldSubscribeAndSetupInEnable = true;

    [Header("Runtime")]
    public int LastLanguageIndexAssigned = -1;

    private bool _didFirstEnable = false;

    private void Reset()
    {
        Text = GetComponent<TextMeshProUGUI>();
    }

    public void ForceUpdate()
    {
        UpdateContent();
    }

    private void UpdateContent()
    {
        var fontAsset = LocalizationRuntimeManager.Instance.GetCurrentLanguageFontAsset(FontIndex);
        // The material is replaced only together with a font change, so a font already in use
        // keeps its material, and a null material leaves the current one in place.
        if (fontAsset.FontAsset != Text.font)
        {
            Text.font = fontAsset.FontAsset;

            if (fontAsset.Material != null)
            {
                Text.fontSharedMaterial = fontAsset.Material;
            }
        }
    }

    private void OnEnable()
    {
        if (ShouldSubscribeAndSetupInEnable)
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
