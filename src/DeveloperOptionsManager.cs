/*
 * Runs a hidden developer panel that opens after a button has been held for ActivateHoldTime
 * seconds of real time. Start wires every toggle, colour field, level input and camera slider to a
 * handler that writes straight into GameplayManager, ColorRuntimeManager, GameplayUI,
 * TutorialManager, ScoreManager or the camera transforms. Each initial value is assigned after its
 * listener is added, so any value that differs from the serialized one goes through its handler.
 * Colour overrides are applied at once, or only on Deactivate when RefreshColorsOnExit is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DeveloperOptionsManager : MonoBehaviour {

	[Header( "Activation" )]
	public Canvas Canvas;
	public Button DevOpsCloseButton;
	public Button ButtonToHoldToActivate;
	/// <summary>
	/// Measured in seconds against Time.realtimeSinceStartup, so Time.timeScale has no effect on
	/// it.
	/// </summary>
	public float ActivateHoldTime = 10f;
	[Header( "Activation - Runtime" )]
	public bool IsTrackingActivateTime;
	public float ActivateStartHoldTime;
	public bool IsActive;

	[Header( "Sculpt Mode" )]
	public Toggle ToggleOnlySculptMode;

	[Header( "Tracker" )]
	public Toggle ToggleTrackerVisible;
	public Canvas TrackerCanvas;
	public RectTransform TrackerTransform;
	public TapHoldUI TapHoldUI;
	[Header( "Tracker - Runtime" )]
	public bool UseTracker;

	[Header( "Colors" )]
	public bool RefreshColorsOnExit;
	public Toggle ToggleOverrideBGColor;
	public ColorInputField BGTopColorInputField;
	public ColorInputField BGBottomColorInputField;
	public Toggle ToggleAreTrianglesVisible;
	public Toggle ToggleOverrideCylColor;
	public ColorInputField CylTopColorInputField;
	public ColorInputField CylBottomColorInputField;

	[Header( "UI" )]
	public Toggle ToggleUIScoreVisible;
	public Toggle ToggleUIGuideVisible;
	public Toggle ToggleUIStarsVisible;
	public Toggle ToggleUIZonesVisible;
	public Toggle ToggleUIAwesomeTextsVisible;
	public Toggle ToggleUILevelTextVisible;
	public List<GameObject> LevelTextUIObjects = new List<GameObject>();
	public Toggle ToggleUIGameplayBottomText;
	public GameObject UIGameplayBottomText;

	[Header( "Progression" )]
	public Toggle ToggleNoDeathMode;
	public Button ButtonResetGameProgress;
	public int DebugNextLevel;
	public IntInputField JumpToTargetLevelIntInputField;
	public Button ButtonJumpToTargetLevel;

	[Header( "Camera" )]
	public Transform RootCameraTransform;
	public Camera GameplayCamera;
	public FloatSliderProperty CameraRotationSliderProperty;
	public FloatSliderProperty CameraPositionYSliderProperty;
	public FloatSliderProperty CameraOrthoSizeSliderProperty;

	static DeveloperOptionsManager _instance;
	public static DeveloperOptionsManager Instance {
		get {
			if ( _instance == null ) {
				_instance = FindObjectOfType<DeveloperOptionsManager>();
			}
			return _instance;
		}
	}

	void Start() {
		// Start replaces any inspector value with GameplayUI's TapHoldUI.
		TapHoldUI = GameplayUI.Instance.TapHoldUI;

		DevOpsCloseButton.onClick.AddListener( Deactivate );
		// The panel starts hidden and only appears through Activate.
		if ( Canvas.enabled ) {
			Canvas.enabled = false;
		}

		#region Delegates

		ToggleOnlySculptMode.onValueChanged.AddListener( OnToggleOnlySculptModeValueChanged );
		ToggleOnlySculptMode.isOn = false;

		ToggleTrackerVisible.onValueChanged.AddListener( OnToggleTrackerVisibleValueChanged );
		ToggleTrackerVisible.isOn = false;

		ToggleOverrideBGColor.onValueChanged.AddListener( OnToggleBGColorValueChanged );
		ToggleOverrideBGColor.isOn = false;
		BGTopColorInputField.OnColorChanged.AddListener( OnBGTopColorChanged );
		BGBottomColorInputField.OnColorChanged.AddListener( OnBGBottomColorChanged );
		ToggleAreTrianglesVisible.onValueChanged.AddListener( OnToggleAreTrianglesVisibleValueChanged );
		ToggleAreTrianglesVisible.isOn = true;
		ToggleOverrideCylColor.onValueChanged.AddListener( OnToggleCylColorValueChanged );
		ToggleOverrideCylColor.isOn = false;
		CylTopColorInputField.OnColorChanged.AddListener( OnCylTopColorChanged );
		CylBottomColorInputField.OnColorChanged.AddListener( OnCylBottomColorChanged );

		ToggleUIScoreVisible.onValueChanged.AddListener( OnToggleUIScoreVisibleValueChanged );
		ToggleUIScoreVisible.isOn = true;
		ToggleUIGuideVisible.onValueChanged.AddListener( OnToggleUIGuideVisibleValueChanged );
		ToggleUIGuideVisible.isOn = true;
		ToggleUIStarsVisible.onValueChanged.AddListener( OnToggleUIStarsVisibleValueChanged );
		ToggleUIStarsVisible.isOn = true;
		ToggleUIZonesVisible.onValueChanged.AddListener( OnToggleUIZonesVisibleValueChanged );
		ToggleUIZonesVisible.isOn = true;
		ToggleUIAwesomeTextsVisible.onValueChanged.AddListener( OnToggleUIAwesomeTextsVisibleValueChanged );
		ToggleUIAwesomeTextsVisible.isOn = true;
		ToggleUILevelTextVisible.onValueChanged.AddListener( OnToggleUILevelTextVisibleValueChanged );
		ToggleUILevelTextVisible.isOn = true;
		ToggleUIGameplayBottomText.onValueChanged.AddListener( OnToggleUIGameplayBottomTextValueChanged );
		ToggleUIGameplayBottomText.isOn = true;

		ToggleNoDeathMode.onValueChanged.AddListener( OnToggleNoDeathModeValueChanged );
		ToggleNoDeathMode.isOn = false;
		ButtonResetGameProgress.onClick.AddListener( OnResetGameProgress );
		ButtonJumpToTargetLevel.onClick.AddListener( OnJumpToTargetLevel );
		JumpToTargetLevelIntInputField.OnValueChanged.AddListener( OnTargetLevelValueChanged );
		// The jump-to-level input starts at level number 1.
		JumpToTargetLevelIntInputField.SetCurrentNumberExternal( 1 );

		CameraRotationSliderProperty.OnCurrentValueChanged.AddListener( OnCameraRotationValueChanged );
		CameraRotationSliderProperty.Apply( 0f, 0f );

		CameraPositionYSliderProperty.OnCurrentValueChanged.AddListener( OnCameraPositionYValueChanged );
		CameraPositionYSliderProperty.Apply( 0f, 0f );

		CameraOrthoSizeSliderProperty.OnCurrentValueChanged.AddListener( OnCameraOrthoSizeChanged );
		CameraOrthoSizeSliderProperty.Apply( 4f, 4f );

		#endregion
	}

	#region Activation

	/// <summary>
	/// Starts the hold timer. LateUpdate opens the panel only if ButtonActivateReleased is not
	/// called before the hold time has passed.
	/// </summary>
	public void ButtonActivatePressed() {
		ActivateStartHoldTime = Time.realtimeSinceStartup;
		IsTrackingActivateTime = true;
	}

	/// <summary>
	/// Losing focus, or pausing below, cancels the hold, so time spent in the background never
	/// counts toward activation.
	/// </summary>
	void OnApplicationFocus( bool focus ) {
		if ( !focus ) {
			ButtonActivateReleased();
		}
	}

	void OnApplicationPause( bool pause ) {
		if ( pause ) {
			ButtonActivateReleased();
		}
	}

	public void ButtonActivateReleased() {
		IsTrackingActivateTime = false;
	}

	/// <summary>
	/// Example: with ActivateHoldTime 10 and a press at 3.0, the first LateUpdate at real time 13.0
	/// or later activates. Tracking is cleared first so activation fires once, and nothing happens
	/// while the panel is already active.
	/// </summary>
	void LateUpdate() {
		if ( !IsActive && IsTrackingActivateTime &&
			( Time.realtimeSinceStartup - ActivateStartHoldTime ) >= ActivateHoldTime ) {
			IsTrackingActivateTime = false;
			Activate();
		}

		// The tracker follows the first touch while TapHoldUI reports its rect as active.
		// SetActive is only called when visibility actually changes.
		if ( UseTracker ) {
			bool isTouching = TapHoldUI.IsRectActive;
			bool isActive = TrackerTransform.gameObject.activeSelf;

			if ( isTouching != isActive ) {
				TrackerTransform.gameObject.SetActive( isTouching );
			}

			if ( isTouching ) {
				TrackerTransform.position = CrossMobileInputUtilities.GetFirstMouseTouchPosition;
			}
		}
	}

	[ContextMenu( "Activate" )]
	public void Activate() {
		IsActive = true;
		Canvas.enabled = true;

		// Activate and Deactivate set and clear this GameplayManager flag as a pair. CacheColors
		// then fills the colour fields from the current colour data.
		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;

		CacheColors();
	}

	[ContextMenu( "Deactivate" )]
	public void Deactivate() {
		IsActive = false;
		Canvas.enabled = false;

		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;

		// When RefreshColorsOnExit is set, colour edits made in the panel reach the scene only
		// here.
		if ( RefreshColorsOnExit ) {
			ColorRuntimeManager.Instance.RefreshBGColor();
			ColorRuntimeManager.Instance.RefreshCylColor();
		}

	}

	#endregion

	#region Sculpt Mode

	[ContextMenu( "SetSculptMode" )]
	void SetSculptMode() {
		ToggleOnlySculptMode.isOn = true;
	}

	[ContextMenu( "SetNoSculptMode" )]
	void SetNoSculptMode() {
		ToggleOnlySculptMode.isOn = false;
	}

	void OnToggleOnlySculptModeValueChanged( bool value ) {
		Debug.Log( "Toggled Only Sculpt Mode to " + value );
		GameplayManager.Instance.SetSculptOnlyMode( value );
	}

	#endregion

	#region Tracker

	void OnToggleTrackerVisibleValueChanged( bool value ) {
		UseTracker = value;
		TrackerCanvas.enabled = UseTracker;
	}

	#endregion

	#region Colors

	/// <summary>
	/// The background top colour is read at gradient time 0 and the bottom at 1. The pottery
	/// gradient is read the other way round, with top at 1 and bottom at 0.
	/// </summary>
	void CacheColors() {
		ColorData cachedColorData = ColorRuntimeManager.Instance.CurrentColorData;

		BGTopColorInputField.SetCurrentColorExternal( cachedColorData.BackgroundGradient.Evaluate( 0f ) );
		BGBottomColorInputField.SetCurrentColorExternal( cachedColorData.BackgroundGradient.Evaluate( 1f ) );

		CylTopColorInputField.SetCurrentColorExternal( cachedColorData.PotteryGradient.Evaluate( 1f ) );
		CylBottomColorInputField.SetCurrentColorExternal( cachedColorData.PotteryGradient.Evaluate( 0f ) );
	}

	/// <summary>
	/// Each colour handler stores its value in ColorRuntimeManager and refreshes immediately only
	/// when RefreshColorsOnExit is off.
	/// </summary>
	void OnToggleBGColorValueChanged( bool value ) {
		ColorRuntimeManager.Instance.IsOverrideBGColor = value;
		if ( !RefreshColorsOnExit ) {
			ColorRuntimeManager.Instance.RefreshBGColor();
		}
	}

	void OnBGTopColorChanged( Color c ) {
		ColorRuntimeManager.Instance.OverrideTopBGColor = c;
		if ( !RefreshColorsOnExit ) {
			ColorRuntimeManager.Instance.RefreshBGColor();
		}
	}

	void OnBGBottomColorChanged( Color c ) {
		ColorRuntimeManager.Instance.OverrideBottomBGColor = c;
		if ( !RefreshColorsOnExit ) {
			ColorRuntimeManager.Instance.RefreshBGColor();
		}
	}

	void OnToggleAreTrianglesVisibleValueChanged( bool value ) {
		GameplayManager.Instance.BackgroundRootObject.SetActive( value );
	}

	void OnToggleCylColorValueChanged( bool value ) {
		ColorRuntimeManager.Instance.IsOverrideCylColor = value;
		if ( !RefreshColorsOnExit ) {
			ColorRuntimeManager.Instance.RefreshCylColor();
		}
	}

	void OnCylTopColorChanged( Color c ) {
		ColorRuntimeManager.Instance.OverrideTopCylColor = c;
		if ( !RefreshColorsOnExit ) {
			ColorRuntimeManager.Instance.RefreshCylColor();
		}
	}

	void OnCylBottomColorChanged( Color c ) {
		ColorRuntimeManager.Instance.OverrideBottomCylColor = c;
		if ( !RefreshColorsOnExit ) {
			ColorRuntimeManager.Instance.RefreshCylColor();
		}
	}

	#endregion

	#region UI

	/// <summary>
	/// Besides hiding the three score objects, this toggle also switches
	/// ScoreManager.IsScoringAllowed, so turning it off stops scoring as well.
	/// </summary>
	void OnToggleUIScoreVisibleValueChanged( bool value ) {
		TutorialManager tutorialManager = TutorialManager.Instance;

		tutorialManager.GameplayScoreGO.SetActive( value );
		tutorialManager.WinStateScoreGO.SetActive( value );
		tutorialManager.LoseStateScoreGO.SetActive( value );

		ScoreManager.Instance.IsScoringAllowed = value;
	}

	void OnToggleUIGuideVisibleValueChanged( bool value ) {
		GameplayManager.Instance.GuideRootObject.SetActive( value );
	}

	void OnToggleUIStarsVisibleValueChanged( bool value ) {
		GameplayUI.Instance.StarsLivesRootGameObject.SetActive( value );
	}

	void OnToggleUIZonesVisibleValueChanged( bool value ) {
		GameplayUI.Instance.ZonesAreasRootGameObject.SetActive( value );
	}

	void OnToggleUIAwesomeTextsVisibleValueChanged( bool value ) {
		GameplayUI.Instance.CanSpawnDifferenceAwesomeTexts = value;
	}

	void OnToggleUILevelTextVisibleValueChanged( bool value ) {
		for ( int i = 0; i < LevelTextUIObjects.Count; i++ ) {
			LevelTextUIObjects[i].SetActive( value );
		}
	}

	void OnToggleUIGameplayBottomTextValueChanged( bool value ) {
		UIGameplayBottomText.SetActive( value );
	}

	#endregion

	#region Level & Progression

	void OnToggleNoDeathModeValueChanged( bool value ) {
		GameplayManager.Instance.OverridePreventLose = value;
	}

	[ContextMenu( "On Reset Game Progress" )]
	void OnResetGameProgress() {
		SetNextLevelNumber( 1 );
	}

	void OnTargetLevelValueChanged( int value ) {
		DebugNextLevel = value;
	}

	void OnJumpToTargetLevel() {
		DebugSetNextLevelIndex();
	}

	[ContextMenu( "Debug Set Next Level Index" )]
	void DebugSetNextLevelIndex() {
		SetNextLevelNumber( DebugNextLevel );
	}

	/// <summary>
	/// Level numbers are 1-based and OverrideNextLevelIndex is 0-based, so number 5 becomes index
	/// 4. Curve player prefs are cleared before the override, and the change to GameStateSetup then
	/// loads the chosen level.
	/// </summary>
	void SetNextLevelNumber( int nextLevelNumber ) {
		GameplayManager.Instance.ClearCurvePlayerPrefs();
		GameplayManager.Instance.OverrideNextLevelIndex = nextLevelNumber - 1;
		GameLogic.Instance.ChangeState<GameStateSetup>();
	}

	/// <summary>
	/// Does nothing unless the current state is GameStateGameplay.
	/// </summary>
	public void ResetLevels() {
		if ( GameLogic.Instance.CurrentState is GameStateGameplay ) {
			GameplayManager.Instance.ResetLevel();
			GameplayManager.Instance.FakeSetGameOver();
		}
	}

	#endregion

	#region Camera

	/// <summary>
	/// Only the x Euler angle is replaced; y and z come from the current rotation as read back from
	/// the quaternion.
	/// </summary>
	void OnCameraRotationValueChanged( float value ) {
		Vector3 e = RootCameraTransform.rotation.eulerAngles;
		e.x = value;
		RootCameraTransform.rotation = Quaternion.Euler( e );
	}

	void OnCameraPositionYValueChanged( float value ) {
		Vector3 p = RootCameraTransform.position;
		// Slider values are divided by 10, so 15 puts the camera root at y 1.5.
		p.y = value / 10f;
		RootCameraTransform.position = p;
	}

	void OnCameraOrthoSizeChanged( float value ) {
		GameplayCamera.orthographicSize = value;
	}

	#endregion

}
