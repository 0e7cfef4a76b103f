/*
 * Integer entry field with range checking. Each edit is parsed; a number within MinValue..MaxValue
 * becomes CurrentNumber, updates the preview, colours the background OkColor and raises
 * OnValueChanged. Any other text only colours the background NotOkColor. On deselect, invalid text
 * is replaced by the last accepted number, which runs through the same change handler again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IntInputField : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    #region Field
    public SafeEvent<int> OnValueChanged = new SafeEvent<int>();

    public Image InputFieldBGImage;
    public Color OkColor = Color.green;
    public Color NotOkColor = Color.red;
    public InputField InputField;
    public Text TextToPreview;

    public int MinValue = 1;
    /// <summary>
    /// The range is inclusive at both ends and is checked on every edit and on deselect.
    /// </summary>
    public int MaxValue = Int32.MaxValue;
    public int CurrentNumber = 1;
    #endregion

    #region Methods

    public void OnDeselect(BaseEventData eventData)
    {
        bool TextParsingSuccessful = Int32.TryParse(InputField.text, out int number);
        if (TextParsingSuccessful)
        {
            if (number < MinValue || number > MaxValue)
            {
                TextParsingSuccessful = false;
            }
        }
        if (!TextParsingSuccessful)
        {
            // Rewriting the text fires onValueChanged, which re-accepts CurrentNumber and raises
            // OnValueChanged again.
            SetCurrentNumberExternal(CurrentNumber);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {

    }

    void SetCurrentNumber(int c)
    {
        CurrentNumber = c;
        TextToPreview.text = CurrentNumber.ToString();
        InputFieldBGImage.color = OkColor;
        OnValueChanged.Invoke(c);
    }

    public void SetCurrentNumberExternal(int c)
    {
        // Only sets the text. CurrentNumber and the event follow through OnInputValueChanged,
        // provided the text passes the range check.
        InputField.text = c.ToString();
    }

    void SetCurrentNumberInternal(int c)
    {
        SetCurrentNumber(c);
    }
    void Awake()
    {
        // The listener is added before the initial text is written, so the starting number is
        // validated and announced through it.
        InputField.onValueChanged.AddListener(OnInputValueChanged);
        InputField.characterValidation = InputField.CharacterValidation.Integer;
        SetCurrentNumberExternal(CurrentNumber);
    }

    char MyValidate(string input, char charToValidate)
    {
        var Ascii = (int)charToValidate;
        if (input.Length > 6 || ((Ascii < 65 || Ascii > 70) && (Ascii < 97 || Ascii > 92)))
        {
            charToValidate = (char)0;
        }
        return charToValidate;
    }

    void OnInputValueChanged(string numberText)
    {
        try
        {
            // TryParse fails on empty text, a lone "-" or a value beyond the Int32 range. All of
            // these colour the field NotOkColor and keep the previous CurrentNumber.
            bool TextParsingSuccessful = Int32.TryParse(numberText, out int number);

            if (TextParsingSuccessful)
            {
                if (number < MinValue || number > MaxValue)
                {
                    TextParsingSuccessful = false;
                }
            }

            if (TextParsingSuccessful)
            {
                SetCurrentNumberInternal(number);
            }
            else
            {
                InputFieldBGImage.color = NotOkColor;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Solveren - exception " + ex.Message);
        }
    }
    #endregion
}
