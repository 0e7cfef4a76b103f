/*
 * Turns the slider value into a rounded level number for a failure event, but only logs an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestGAEvents : MonoBehaviour {

    public Slider LevelSlider;

    public void LogLevelFail() {
        LogLevelFail(Mathf.RoundToInt(LevelSlider.value));
    }
    public void LogLevelFail(int score) {
        Debug.LogError("EXO_GA not added to debug symbols");
    }
}
