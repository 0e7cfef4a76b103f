/*
 * Keeps a TextMeshProUGUI text showing the current language's value for a key, optionally
 * formatted with parameters that can themselves be looked up as keys. On enable, or on the first
 * external setup when that flag is set, it renders at once and subscribes once to the runtime
 * manager's language-changed event. Each later change re-applies the font and text unless that
 * language index was the last one applied. Raw text skips lookup and uses the data manager's
 * input-key default font.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizationInputKeyUITextAssign : MonoBehaviour {
    [Header("Edit Time")]
    public string NoneKey;

    [Header("Font index of -1 is default")]
    public int FontIndex = -1;

    public string[] Params = new string[0];

    [Header("Text Reference")]
    public TextMeshProUGUI Text;

    /// <summary>
    /// When true, SetupKeyAndLocalize also subscribes to language changes, covering components that
    /// don't subscribe in OnEnable.
    /// </summary>
    public bool ShouldSubscribeAndSetupOnFirstExternalSetup = false;

    [Header("FLAGS")]
    public bool ShouldSubscribeAndSetupInEnable = true;

    /// <summary>
    /// UpdateContent reads this instead of Params.Length to choose between plain lookup and
    /// string.Format, so it must be refreshed whenever Params changes; OnEnable and
    /// SetupKeyAndLocalize do so.
    /// </summary>
    public int ParamsLength = 0;

    [Header("Runtime")]
    public int LastLanguageIndexAssigned = -1;

    private bool _didFirstEnable;

    public bool LocalizeParameters;

    private void Reset() {
        Text = GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// A null or empty parameters array leaves the previous Params and ParamsLength in place. The
    /// current index is recorded before rendering so a later change event for that same index does
    /// nothing.
    /// </summary>
    public void SetupKeyAndLocalize(string newKey, string[] parameters = null, bool localizeParameters = false) {
        LocalizeParameters = localizeParameters;
        NoneKey = newKey;
        if(parameters != null && parameters.Length > 0) {
            Params = parameters;
            ParamsLength = Params.Length;
        }
        LastLanguageIndexAssigned = LocalizationRuntimeManager.Instance.CurrentLanugageIndex;
        UpdateContent();

        if(ShouldSubscribeAndSetupOnFirstExternalSetup) {
            Setup();
        }
    }

    public void SetRawValueExplicit(string rawValue) {
        // The font is set before the text, so the raw value is never drawn with a localized font.
        UpdateWithDefaultFont();
        Text.text = rawValue;
    }

    public void ClearText() {
        Text.text = string.Empty;
    }

    /// <summary>
    /// The font is reassigned only when it differs, and the shared material only when the font data
    /// supplies one; otherwise the text keeps its current material.
    /// </summary>
    private void UpdateFont() {
        LanguageFontData languageFontData = LocalizationRuntimeManager.Instance.GetCurrentLanguageFontAsset(FontIndex);

        if(languageFontData.FontAsset != Text.font) {
            Text.font = languageFontData.FontAsset;
            if(languageFontData.Material != null) {
                Text.fontSharedMaterial = languageFontData.Material;
            }
        }
    }

    private void UpdateWithDefaultFont() {
        LanguageFontData languageFontData = LocalizationDataManager.Instance.DefaultInputKeyFontAsset;

        if(languageFontData.FontAsset != Text.font) {
            Text.font = languageFontData.FontAsset;
            if(languageFontData.Material != null) {
                Text.fontSharedMaterial = languageFontData.Material;
            }
        }
    }

    private void UpdateContent() {
        UpdateFont();
        if(ParamsLength == 0) {
            Text.text = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(NoneKey, source: this);
        } else {
            // Each parameter is looked up as a key; a missing key comes back as the key string
            // itself, so it shows verbatim in the formatted result.
            if(LocalizeParameters) {
                string[] localizedParameters = new string[Params.Length];
                for(int i = 0; i < Params.Length; i++) {
                    localizedParameters[i] = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(Params[i], source: this);
                }

                Text.text = string.Format(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(NoneKey, source: this), localizedParameters);
            } else {
                // Params is a string array passed as the format arguments, so "{0}" takes
                // Params[0], and a format with more placeholders than parameters throws.
                Text.text = string.Format(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(NoneKey, source: this), Params);
            }
        }
    }

    private void OnEnable() {
        ParamsLength = Params.Length;
        if(ShouldSubscribeAndSetupInEnable) {
            // The previous index passed here is ignored; only the new index is compared with
            // LastLanguageIndexAssigned.
            OnLanguageChangedListener(-1, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);
            Setup();
        }
    }

    private void Setup() {
        // Guards against adding duplicate listeners on repeated enables. The listener stays
        // registered while disabled, which is why the listener checks enabled.
        if(!_didFirstEnable) {
            _didFirstEnable = true;
            LocalizationRuntimeManager.Instance.OnLanguageChanged.AddListener(OnLanguageChangedListener);
        }
    }

    private void OnLanguageChangedListener(int lastLanguageID, int newLanguageID) {
        // The Unity null check catches a destroyed component whose listener is still registered.
        if(this != null && this.enabled) {
            if(LastLanguageIndexAssigned != newLanguageID) {
                LastLanguageIndexAssigned = newLanguageID;
                UpdateContent();
            }
        }
    }

    private void OnDestroy() {
        // HasRawInstance is checked so the Instance getter isn't made to find or create a manager
        // during teardown.
        if(_didFirstEnable && LocalizationRuntimeManager.HasRawInstance) {
            LocalizationRuntimeManager.Instance.OnLanguageChanged.RemoveListener(OnLanguageChangedListener);
        }
    }
}
