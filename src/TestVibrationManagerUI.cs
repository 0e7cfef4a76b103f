/*
 * Binds two sliders to VibrationManager's continuous vibration mode and delay, and shows each
 * value as text. Start registers the listeners and applies the sliders' current values, so the
 * manager matches the UI before any drag.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;

public class TestVibrationManagerUI : MonoBehaviour {
    public Text ModeText;
    public Slider ModeSlider;
    public VibrationManager VibrationManager;
    public Text ModeDelayText;
    public Slider ModeDelaySlider;

    public HapticTypes Mode = HapticTypes.LightImpact;

    private void Start() {
        ModeSlider.onValueChanged.AddListener(OnModeSliderChanged);
        ModeDelaySlider.onValueChanged.AddListener(OnModeDelaySliderChanged);
        OnModeSliderChanged(ModeSlider.value);
        OnModeDelaySliderChanged(ModeDelaySlider.value);
    }

    private void OnModeSliderChanged(float value) {
        // The rounded value is cast to HapticTypes by its underlying integer; a value with no
        // named member prints as a number.
        Mode = (HapticTypes)Mathf.RoundToInt(value);
        ModeText.text = Mode.ToString();
        VibrationManager.ContinuousVibrationMode = Mode;
    }

    private void OnModeDelaySliderChanged(float value) {
        ModeDelayText.text = value.ToString("0.00");
        VibrationManager.ContinuousVibrationDelay = value;
    }
}
