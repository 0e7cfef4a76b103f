/*
 * Binds a Unity slider to a float value. Dragging, ChangeValueExternal and the reset button all
 * move the slider, whose change callback runs ChangeValueInternal. That method stores the value,
 * writes it to the label using Format and raises OnCurrentValueChanged. Awake must run first to
 * hook up both listeners.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class FloatSliderProperty : MonoBehaviour
{
    public Slider Slider;
    public Button ResetButton;
    public Text ValueText;
    public float CurrentValue;
    public float ResetValue;
    public string Format = "0";

    public SafeEvent<float> OnCurrentValueChanged = new SafeEvent<float>();

    private void Awake()
    {
        Slider.onValueChanged.AddListener(OnSliderValueChanged);
        ResetButton.onClick.AddListener(OnResetValue);
    }

    public void Apply(float resetValue, float currentValue)
    {
        ResetValue = resetValue;
        CurrentValue = currentValue;
        ChangeValueExternal(CurrentValue);
        // Called directly because assigning a value the slider already holds raises no change
        // callback, so the label and listeners would otherwise go stale.
        ChangeValueInternal(CurrentValue);
    }

    public void ChangeValueExternal(float value)
    {
        Slider.value = value;
    }

    private void OnResetValue()
    {
        ChangeValueExternal(ResetValue);
    }

    private void OnSliderValueChanged(float value)
    {
        ChangeValueInternal(value);
    }

    private void ChangeValueInternal(float value)
    {
        CurrentValue = value;
        ValueText.text = CurrentValue.ToString(Format);
        OnCurrentValueChanged.Invoke(CurrentValue);
    }
}
