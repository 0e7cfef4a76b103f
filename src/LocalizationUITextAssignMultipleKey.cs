/*
 * Builds one TextMeshPro string by joining an ordered list of pieces. Each piece is either literal
 * text or a key looked up in the current language, and parameters are passed to the lookup when
 * present. The text is rebuilt on enable, through ExternalSetup, and on language-changed events
 * for a language other than LastLanguageIndexAssigned. The listener is attached once through the
 * _didFirstEnable guard and detached on destroy when the manager still exists. The font is swapped
 * to the current language's asset before each rebuild.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizationUITextAssignMultipleKey : MonoBehaviour
{
    /// <summary>
    /// IsKey decides whether KeyOrRawValue is looked up or appended exactly as written. For a raw
    /// piece, Params is ignored.
    /// </summary>
    [Serializable]
    public class LocalizationPiece
    {
        public string KeyOrRawValue;
        public bool IsKey;
        public string[] Params = new string[0];
    }
    public List<LocalizationPiece> Pieces = new List<LocalizationPiece>();

    [Header("Font index of -1 is default")]
    public int FontIndex = -1;
    
    [Header("Text Reference")]
    public TextMeshProUGUI Text;
    
    [Header("FLAGS")]
    public bool ShouldSubscribeAndSetupInEnable = true;
    public bool ShouldSubscribeAndSetupOnFirstExternalSetup;
    
    public int ParamsLength = 0;
    
    [Header("Runtime")]
    public int LastLanguageIndexAssigned = -1;
    
    private bool _didFirstEnable;

    private void Reset()
    {
        Text = GetComponent<TextMeshProUGUI>();
    }

    public void ClearText()
    {
        Text.text = string.Empty;
    }

    private void UpdateFont()
    {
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

        // Example: the pieces (key "score_label"), (raw ": ") and (raw "100") give the localized
        // label followed by ": 100". No separators are added between pieces.
        var builder = new StringBuilder();
        for (int i = 0, n = Pieces.Count; i < n; i++)
        {
            var piece = Pieces[i];
            if (piece.IsKey)
            {
                // The overload that takes parameters is used only when the array is non-empty;
                // otherwise the plain lookup is used.
                if (piece.Params.Length > 0)
                    builder.Append(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(piece.KeyOrRawValue, this, piece.Params));
                else
                    builder.Append(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(piece.KeyOrRawValue, this));
            }
            else
                builder.Append(piece.KeyOrRawValue);
        }

        Text.text = builder.ToString();
    }
    
    /// <summary>
    /// The language index is not recorded here, so a later enable or language event for the same
    /// language may rebuild the text again.
    /// </summary>
    public void ExternalSetup()
    {
        UpdateContent();
        if (ShouldSubscribeAndSetupOnFirstExternalSetup)
            Setup();
    }
    
    private void OnEnable()
    {
        if (ShouldSubscribeAndSetupInEnable)
        {
            // The index starts at -1, so the first enable rebuilds the text unless the current
            // language has already been recorded by an earlier event.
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
        // The text is rebuilt only while the component is enabled. A change made while it is
        // disabled is picked up by the OnEnable call.
        if (enabled && LastLanguageIndexAssigned != newLanguageID)
        {
            LastLanguageIndexAssigned = newLanguageID;
            UpdateContent();
        }
    }

    private void OnDestroy()
    {
        // The removal is skipped when the listener was never attached or the manager is already
        // gone.
        if(_didFirstEnable && LocalizationRuntimeManager.HasRawInstance)
            LocalizationRuntimeManager.Instance.OnLanguageChanged.RemoveListener(OnLanguageChangedListener);
    }
}
