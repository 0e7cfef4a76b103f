/*
 * Keeps a color in sync with a hex text field. Each edit is parsed as an RGB hex code; a valid
 * code stores the color, tints the preview image, sets the background to OkColor and raises
 * OnColorChanged, while invalid text only sets the background to NotOkColor. Code sets a color by
 * writing its hex text into the field, so the color arrives through the same value-changed
 * listener. Leaving the field with invalid text rewrites it from the last valid color.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ColorInputField : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public Image InputFieldBGImage;

    public InputField InputField;
    public Image ImageToColor;

    public Color OkColor = Color.green;
    public Color NotOkColor = Color.red;
    public Color CurrentColor = Color.white;

    public SafeEvent<Color> OnColorChanged = new SafeEvent<Color>();

    public void OnDeselect(BaseEventData eventData)
    {
        // The field holds the hex digits without a '#', so one is added before parsing.
        if(!ColorUtility.TryParseHtmlString("#" + InputField.text, out var result))
        {
            SetCurrentColorExternal(CurrentColor);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {

    }
    private void SetCurrentColor(Color c)
    {
        CurrentColor = c;
        ImageToColor.color = CurrentColor;
        InputFieldBGImage.color = OkColor;
        OnColorChanged.Invoke(c);
    }

    public void SetCurrentColorExternal(Color c)
    {
        InputField.text = ColorUtility.ToHtmlStringRGB(c);
    }

    private void SetCurrentColorInternal(Color c)
    {
        SetCurrentColor(c);
    }

    private void Awake()
    {
        InputField.onValueChanged.AddListener(OnValueChanged);
        InputField.characterValidation = InputField.CharacterValidation.Alphanumeric;
        // The listener is attached first, so writing the starting color here runs it through
        // OnValueChanged and sets up the preview.
        SetCurrentColorExternal(CurrentColor);
    }

    private char MyValidate(string input, char charToValidate)
    {
        int n = charToValidate;

        if (input.Length > 6 || (n < 65 || n > 70) && (n < 97 || n > 102))
        {
            charToValidate = '\0';
        }

        return charToValidate;
    }

    private void OnValueChanged(string colorText)
    {
        try
        {
            if (ColorUtility.TryParseHtmlString("#" + colorText, out var result))
            {
                SetCurrentColorInternal(result);
            }
            else
            {
                InputFieldBGImage.color = NotOkColor;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exo - exception " + ex.Message);
        }
    }
}
