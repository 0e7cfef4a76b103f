/*
 * Counts taps on the right half of the screen minus taps on the left, only while the level index
 * is below 15, and saves the total to PlayerPrefs after each counted tap. Awake publishes the
 * instance; Start subscribes to the tap event and loads the saved total.
 */
using UnityEngine;
using UnityEngine.Events;

public class TapPositionTracker : MonoBehaviour {
    public static TapPositionTracker Instance;

    private const string PPKey_TapHalfDifference = "PPKey_TapHalfDifference";
    [Header("<0 left, >0 right, Rclick -> ClearPP to reset")]
    public int CurrentTapHalfDifference;

    private int _maxLevelIndexToTrack;

    [ContextMenu("ClearPP")]
    void ClearPP() {
        PlayerPrefs.DeleteKey(PPKey_TapHalfDifference);
        CurrentTapHalfDifference = 0;
    }

    private void Awake() {
        Instance = this;
    }
    // Use this for initialization
    void Start() {
        GameplayManager.Instance.ModifyingMeshController.OnTapDown.AddListener(OnTapDown);
        LoadToCurrentDifference();
        _maxLevelIndexToTrack = 15;
    }

    private void OnTapDown(Vector2 pos) {
        if (GameplayManager.Instance.CurrentLevelIndex < _maxLevelIndexToTrack) {
            //increase half difference based on which side was pressed
            CurrentTapHalfDifference += pos.x >= Screen.width * .5f ? 1 : -1;
            SaveCurrentDifference();
        }
    }

    private void LoadToCurrentDifference() {
        CurrentTapHalfDifference = PlayerPrefs.GetInt(PPKey_TapHalfDifference, 0);
    }
    private void SaveCurrentDifference() {
        PlayerPrefs.SetInt(PPKey_TapHalfDifference, CurrentTapHalfDifference);
    }
}
