/*
 * Fills a UI text, either a legacy Unity Text or a TextMeshPro label, with the current language's
 * value for ContentKey. When parameters are present, the value is formatted with them, and the
 * parameters can themselves be looked up as keys first. The content is rebuilt on enable, on an
 * explicit SetupKeyAndLocalize call, and whenever the runtime manager's language-changed event
 * reports a language other than LastLanguageIndexAssigned. The listener is attached at most once,
 * guarded by _didFirstEnable, and removed on destroy. The font and material are swapped before any
 * text is written, but only on the TextMeshPro path.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LocalizationUITextAssign : MonoBehaviour
{
    public string[] Params = new string[0];
    
    [Header("Font index of -1 is default")]
    public int FontIndex = -1;
    
    [Header("Edit Time")]
    public string ContentKey;
    
    [Header("Text Reference")]
    public bool UseUnityText = true;
    public Text UnityText;
    public TextMeshProUGUI Text;

    [Header("FLAGS")]
    public bool ShouldSubscribeAndSetupInEnable = true;
    public bool ShouldSubscribeAndSetupOnFirstExternalSetup;
    
    /// <summary>
    /// Copied from Params.Length in OnEnable and SetupKeyAndLocalize. Zero means the looked-up
    /// value is shown as is, without string.Format, so any braces in it stay literal.
    /// </summary>
    public int ParamsLength = 0;
    
    [Header("Runtime")]
    public int LastLanguageIndexAssigned = -1;
    
    private bool _didFirstEnable;

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, so both references are
    /// filled from the same GameObject and one of them may stay null.
    /// </summary>
    private void Reset()
    {
        Text = GetComponent<TextMeshProUGUI>();
        UnityText = GetComponent<Text>();
    }

    public bool LocalizeParameters;

    /// <summary>
    /// A null or empty parameters array leaves the previous Params and ParamsLength in place, so
    /// earlier parameters are still applied to the new key.
    /// </summary>
    public void SetupKeyAndLocalize(string newKey, string[] parameters = null, bool localizeParameters = false)
    {
        LocalizeParameters = localizeParameters;
        ContentKey = newKey;
        if(parameters != null && parameters.Length > 0)
        {
            Params = parameters;
            ParamsLength = Params.Length;
        }
        // Recording the index before updating makes a later language-changed event for the same
        // language a no-op, so the text is not rebuilt twice.
        LastLanguageIndexAssigned = LocalizationRuntimeManager.Instance.CurrentLanugageIndex;
        UpdateContent();
        // Without this flag the listener is only attached through OnEnable, so a text set up
        // externally would not follow later language changes.
        if (ShouldSubscribeAndSetupOnFirstExternalSetup)
            Setup();
    }
    
    private void SetTextRaw(string text)
    {
        if (UseUnityText)
            UnityText.text = text;
        else
            Text.text = text;
    }

    public void SetRawValueExplicit(string rawValue)
    {
        UpdateFont();
        SetTextRaw(rawValue);
    }
    
    public void ClearText()
    {
        SetTextRaw(string.Empty);
    }

    /// <summary>
    /// The material is replaced only when the font actually changes and the supplied material is
    /// non-null. Otherwise TextMeshPro keeps its current shared material.
    /// </summary>
    private void UpdateFont()
    {
        if (UseUnityText)
            return;
        
        var fontData = LocalizationRuntimeManager.Instance.GetCurrentLanguageFontAsset(FontIndex);
        
        var currentFont = Text.font;
        if (fontData.FontAsset != currentFont)
        {
            Text.font = fontData.FontAsset;
            if (fontData.Material != null)
                Text.fontSharedMaterial = fontData.Material;
        }
    }

    private void UpdateContent()
    {
        UpdateFont();
        
        // Example: a value of "Level {0}" with Params {"3"} gives "Level 3". With
        // LocalizeParameters set, "3" is looked up as a key first, and its value is inserted
        // instead.
        if (ParamsLength == 0)
            SetTextRaw(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(ContentKey, this));
        else
        {
            if (LocalizeParameters)
            {
                var localizedParams = new string[Params.Length];
                for (int i = 0; i < Params.Length; i++) 
                    localizedParams[i] = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(Params[i], this);

                string localizedContent = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(ContentKey, this);
                SetTextRaw(string.Format(localizedContent, localizedParams));
            }
            else
                SetTextRaw(string.Format(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(ContentKey, this), Params));
        }
    }
    
    private void OnEnable()
    {
        ParamsLength = Params.Length;
        if (ShouldSubscribeAndSetupInEnable)
        {
            // Passing the current index goes through the same-language check, so a text already
            // set by SetupKeyAndLocalize is not rebuilt. The initial -1 makes the first enable
            // update the text.
            OnLanguageChangedListener(-1, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);
            Setup();
        }
    }

    private void Setup()
    {
        if (!_didFirstEnable)
        {
            _didFirstEnable = true;
            LocalizationRuntimeManager.Instance.OnLanguageChanged.AddListener(OnLanguageChangedListener);
        }
    }

    private void OnLanguageChangedListener(int lastLanguageID, int newLanguageID)
    {
        // Unity's overloaded equality makes this != null false once the component is destroyed, so
        // a call that still arrives after destruction does nothing.
        if (this != null && enabled && LastLanguageIndexAssigned != newLanguageID)
        {
            LastLanguageIndexAssigned = newLanguageID;
            UpdateContent();
        }
    }

    private void OnDestroy()
    {
        // HasRawInstance is checked before Instance, so no removal is attempted when the manager
        // no longer exists during teardown.
        if(_didFirstEnable && LocalizationRuntimeManager.HasRawInstance)
            LocalizationRuntimeManager.Instance.OnLanguageChanged.RemoveListener(OnLanguageChangedListener);
    }
}
