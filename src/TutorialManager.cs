/*
 * Runs a first-launch tutorial on top of GameplayManager events. Start loads the pass flag of each
 * step from PlayerPrefs and subscribes to setup, game start, win, tap and lives events only while
 * GameplayManager reports that the tutorial was not played. Each event may show a panel and start
 * coroutines by string name, so they can later be stopped by the same name. Steps 3, 4 and 5 count
 * a slider down from 1 to 0. A tap while the slider is still above zero only vibrates through
 * VibrationManager. A tap once it reaches zero closes the panel and clears the ignore-area flags
 * on GameplayManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {
	private static TutorialManager _instance;

	/// <summary>
	/// If _instance is null, the getter falls back to FindObjectOfType, which covers access before
	/// Awake has run; Awake then pins it to this component.
	/// </summary>
	public static TutorialManager Instance {
		get {
			if (_instance == null)
				_instance = FindObjectOfType<TutorialManager>();
			return _instance;
		}
		set { _instance = value; }
	}

	[Header("Edit-Time References to deactivate")]
	public GameObject LevelTextPrefixGO;
	public GameObject GameplayBottomTextRootGO;
	public GameObject WinStateScoreGO;
	public GameObject LoseStateScoreGO;
	public GameObject GameplayScoreGO;

	[Header("Root")]
	public GameObject TutorialPanelRootGOLeft;

	[Header("Step 1")]
	public Transform Step1TopPosition;
	public Transform Step1BottomPosition;
	public RectTransform Step1ToolTargetRect;
	public float Step1ToolTweenTime = 1f;
	public AnimationCurve Step1ToolCurve = new AnimationCurve();

	[Header("Steps 1 2")]
	public bool DidPassStep1;
	/// <summary>
	/// Each step key stores 1 when the step is passed; Start treats any other value, including a
	/// missing key that reads as 0, as not passed.
	/// </summary>
	const string PPKey_TutorialStep1 = "TutorialStep1";
	public GameObject TutorialStep1BeforeTouch;
	public GameObject TutorialStep2AfterTouch;

	[Header("Step 3")]
	public GameObject TutorialStep3AfterLifeLoss;
	public Slider Step3TimeSlider;
	public float Step3Time = 2f;
	public bool DidPassStep3;
	const string PPKey_TutorialStep3 = "TutorialStep3";

	[Header("Step 4")]
	public GameObject TutorialStep4;
	public Slider Step4TimeSlider;
	public float Step4Time = 2f;
	public bool DidPassStep4;
	const string PPKey_TutorialStep4 = "TutorialStep4";

	public CanvasGroup StartStarLifeCanvasGroup;
	public CanvasGroup EndStarLifeCanvasGroup;
	[Header("Step 3 4 shared")]
	public float BlinkPeriod = 1f;
	public AnimationCurve BlinkCurve = new AnimationCurve();

	[Header("Step 5")]
	public GameObject TutorialStep5;
	public Slider Step5TimeSlider;
	public float Step5Time = 2f;
	public bool DidPassStep5;
	const string PPKey_TutorialStep5 = "TutorialStep5";
	public GameObject BlackBackgroundObject;
	public GameObject ForegroundObject;
	public MeshRenderer ColoredForegroundObjectMeshRenderer;
	public float Step5BlinkPeriod = 1f;
	public AnimationCurve Step5BlinkCurve = new AnimationCurve();
	/// <summary>
	/// A per-run copy of ForegroundMaterial whose alpha CRT5_Flash animates, so the shared material
	/// asset is not faded; DeactivateStep5 destroys it.
	/// </summary>
	Material _tempBlinkingMaterial;
	public Material ForegroundMaterial;

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Writes only PlayerPrefs; the in-memory DidPassStep5 keeps its value until Start reads the
	/// key again.
	/// </summary>
	public void SetStep5Passed(bool value) {
		PlayerPrefs.SetInt(PPKey_TutorialStep5, value ? 1 : 0);
	}

	/// <summary>
	/// Sets the keys for steps 1, 3, 4 and 5 together; step 2 has no key, because showing it
	/// depends only on step 1 being tapped.
	/// </summary>
	public void SetPassedFlags(bool value) {
		PlayerPrefs.SetInt(PPKey_TutorialStep1, value ? 1 : 0);
		PlayerPrefs.SetInt(PPKey_TutorialStep3, value ? 1 : 0);
		PlayerPrefs.SetInt(PPKey_TutorialStep4, value ? 1 : 0);
		PlayerPrefs.SetInt(PPKey_TutorialStep5, value ? 1 : 0);
	}

	void Start() {
		DidPassStep1 = PlayerPrefs.GetInt(PPKey_TutorialStep1, 0) == 1;
		DidPassStep3 = PlayerPrefs.GetInt(PPKey_TutorialStep3, 0) == 1;
		DidPassStep4 = PlayerPrefs.GetInt(PPKey_TutorialStep4, 0) == 1;
		DidPassStep5 = PlayerPrefs.GetInt(PPKey_TutorialStep5, 0) == 1;

		// Subscriptions happen only here, and some handlers later remove themselves: OnGameWon
		// after a tutorial win, OnLivesChanged once lives reach 0, and OnSetupGameplayDone on the
		// first setup that is not a tutorial.
		if (!GameplayManager.Instance.DidPlayTutorial) {
			GameplayManager.Instance.OnSetupGameplayDone.AddListener(OnSetupGameplayDone);
			GameplayManager.Instance.OnGameWon.AddListener(OnGameWon);

			GameplayManager.Instance.ModifyingMeshController.OnTapDown.AddListener(OnTapDown);

			GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);

			GameplayManager.Instance.OnGameStart.AddListener(OnGameStart);
		}
	}

	/// <summary>
	/// After step 5 is passed, this only shows or hides the background and foreground objects,
	/// hiding them on bonus levels. Before that, only a bonus level starts step 5, and a normal
	/// level returns and leaves the objects as they are.
	/// </summary>
	void OnGameStart(int index) {
		if (DidPassStep5) {
			if (GameplayManager.Instance.IsBonusLevel) {
				BlackBackgroundObject.SetActive(false);
				ForegroundObject.SetActive(false);
			}
			else {
				if (!BlackBackgroundObject.activeSelf)
					BlackBackgroundObject.SetActive(true);
				if (!ForegroundObject.activeSelf)
					ForegroundObject.SetActive(true);
			}
		}
		else {
			if (!GameplayManager.Instance.IsBonusLevel)
				return;

			// Both coroutines are started by string, because StopCoroutine with a string only
			// stops coroutines started that way, as in DeactivateStep5.
			StartCoroutine("CRT5");
			StartCoroutine("CRT5_Flash");
		}
	}

	IEnumerator CRT5() {
		BlackBackgroundObject.SetActive(false);
		TutorialPanelRootGOLeft.gameObject.SetActive(true);
		TutorialStep5.SetActive(true);
		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;

		float t = 0f;
		// The slider runs from 1 down toward 0. With Step5Time 2, a t of 0.5 shows 0.75. Because
		// the last frame leaves the value just above zero, the line after the loop forces it to 0,
		// and only that lets a tap close the step.
		while (t < Step5Time) {
			Step5TimeSlider.value = 1f - (t / Step5Time);
			t += Time.deltaTime;
			yield return null;
		}

		Step5TimeSlider.value = 0f;
		DidPassStep5 = true;
		PlayerPrefs.SetInt(PPKey_TutorialStep5, 1);
	}

	IEnumerator CRT5_Flash() {
		_tempBlinkingMaterial = new Material(ForegroundMaterial);
		ColoredForegroundObjectMeshRenderer.sharedMaterial = _tempBlinkingMaterial;

		Color startColor = _tempBlinkingMaterial.color;
		Color endColor = startColor;
		endColor.a = 0f;

		float t = 0f;
		// Loops with no end and stops only when DeactivateStep5 stops it by name.
		while (true) {
			t += Time.deltaTime;

			// Repeat wraps t into [0, 2P) and the far half is mirrored, which gives a ping-pong of
			// 0 to P and back. With P 1 and t 1.5, temp is 1.5, lerp is 0.5, and the curve is
			// sampled at 0.5.
			float temp = Mathf.Repeat(t, 2 * Step5BlinkPeriod);
			float lerp = (temp > Step5BlinkPeriod) ? (2 * Step5BlinkPeriod - temp) : temp;

			// endColor is the start color with alpha 0, so the curve drives only the fade between
			// opaque and transparent.
			_tempBlinkingMaterial.color = Color.Lerp(startColor, endColor, Step5BlinkCurve.Evaluate(lerp / Step5BlinkPeriod));

			yield return null;
		}
	}

	public void DeactivateStep5() {
		if (TutorialStep5.activeSelf) {
			// A slider above zero means the countdown is still running, so the tap is rejected
			// with a warning haptic instead of closing the step.
			if (Step5TimeSlider.value > 0) {
				VibrationManager.Instance.VibrateWarning();
			}
			else {
				// The renderer gets the shared material back before the temporary copy is
				// destroyed, so it never points at a destroyed material.
				StopCoroutine("CRT5_Flash");
				ColoredForegroundObjectMeshRenderer.sharedMaterial = ForegroundMaterial;
				Destroy(_tempBlinkingMaterial);
				_tempBlinkingMaterial = null;
				ForegroundObject.SetActive(false);
				TutorialStep5.SetActive(false);
				TutorialPanelRootGOLeft.gameObject.SetActive(false);
				GameplayManager.Instance.IsUsingIgnoreArea = false;
				GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
			}
		}
	}

	void OnGameWon(int levelIndex) {
		// Cleans up any open step panels and removes itself, so later wins leave the panels alone.
		if (GameplayManager.Instance.IsPlayingTutorial) {
			TutorialPanelRootGOLeft.gameObject.SetActive(false);
			if (TutorialStep2AfterTouch.activeSelf)
				TutorialStep2AfterTouch.SetActive(false);
			if (TutorialStep3AfterLifeLoss.activeSelf) {
				StopStep3Star();
				TutorialStep3AfterLifeLoss.SetActive(false);
			}
			GameplayManager.Instance.IsUsingIgnoreArea = false;
			GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
			GameplayManager.Instance.OnGameWon.RemoveListener(OnGameWon);
		}
	}

	/// <summary>
	/// A loss to exactly 2 lives starts step 3, and a loss to 0 starts step 4. For example, 3 to 2
	/// runs CRT3, and 1 to 0 runs CRT4.
	/// </summary>
	void OnLivesChanged(int oldLives, int newLives) {
		if (newLives < oldLives) {
			if (!DidPassStep3) {
				if (newLives == 2) {
					StartCoroutine("CRT3");
					StartCoroutine("CRT3_Star");
				}
			}
			if (!DidPassStep4) {
				if (newLives == 0) {
					// Removing the listener here means no later loss of lives in this session can
					// start step 3 or 4 again.
					GameplayManager.Instance.OnLivesChanged.RemoveListener(OnLivesChanged);
					StartCoroutine("CRT4");
					StartCoroutine("CRT4_Star");
				}
			}
		}
	}

	IEnumerator CRT1() {
		float t = 0f;
		// Screen positions are taken once when the coroutine starts, so later camera moves do not
		// shift the tween path.
		Vector3 startPos = Camera.main.WorldToScreenPoint(Step1TopPosition.position);
		Vector2 endPos = Camera.main.WorldToScreenPoint(Step1BottomPosition.position);

		while (true) {
			t += Time.deltaTime;

			float temp = Mathf.Repeat(t, 2 * Step1ToolTweenTime);
			float lerp = (temp > Step1ToolTweenTime) ? (2 * Step1ToolTweenTime - temp) : temp;

			Step1ToolTargetRect.position = Vector3.Lerp(startPos, endPos, Step1ToolCurve.Evaluate(lerp / Step1ToolTweenTime));
			yield return null;
		}
	}

	/// <summary>
	/// Hides the blinking star and stops its loop by name; CRT3_Star would otherwise run forever.
	/// </summary>
	void StopStep3Star() {
		StartStarLifeCanvasGroup.gameObject.SetActive(false);
		StopCoroutine("CRT3_Star");
	}

	void StopStep4Star() {
		EndStarLifeCanvasGroup.gameObject.SetActive(false);
		StopCoroutine("CRT4_Star");
	}

	IEnumerator CRT3_Star() {
		StartStarLifeCanvasGroup.gameObject.SetActive(true);
		float t = 0f;
		while (true) {
			t += Time.deltaTime;

			float temp = Mathf.Repeat(t, 2 * BlinkPeriod);
			float lerp = (temp > BlinkPeriod) ? (2 * BlinkPeriod - temp) : temp;

			StartStarLifeCanvasGroup.alpha = BlinkCurve.Evaluate(lerp / BlinkPeriod);
			yield return null;
		}
	}

	IEnumerator CRT4_Star() {
		EndStarLifeCanvasGroup.gameObject.SetActive(true);
		float t = 0f;
		while (true) {
			t += Time.deltaTime;

			float temp = Mathf.Repeat(t, 2 * BlinkPeriod);
			float lerp = (temp > BlinkPeriod) ? (2 * BlinkPeriod - temp) : temp;

			EndStarLifeCanvasGroup.alpha = BlinkCurve.Evaluate(lerp / BlinkPeriod);
			yield return null;
		}
	}

	/// <summary>
	/// Hides the step 2 panel first, so the two panels never show together in the left root.
	/// </summary>
	IEnumerator CRT3() {
		if (TutorialStep2AfterTouch.activeSelf)
			TutorialStep2AfterTouch.SetActive(false);
		TutorialPanelRootGOLeft.gameObject.SetActive(true);
		TutorialStep3AfterLifeLoss.SetActive(true);
		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;

		float t = 0f;
		while (t < Step3Time) {
			Step3TimeSlider.value = 1f - (t / Step3Time);
			t += Time.deltaTime;
			yield return null;
		}

		Step3TimeSlider.value = 0f;
		DidPassStep3 = true;
		PlayerPrefs.SetInt(PPKey_TutorialStep3, 1);
	}

	IEnumerator CRT4() {
		TutorialPanelRootGOLeft.gameObject.SetActive(true);
		TutorialStep4.SetActive(true);
		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;

		float t = 0f;
		while (t < Step4Time) {
			Step4TimeSlider.value = 1f - (t / Step4Time);
			t += Time.deltaTime;
			yield return null;
		}

		Step4TimeSlider.value = 0f;
		DidPassStep4 = true;
		PlayerPrefs.SetInt(PPKey_TutorialStep4, 1);
	}

	public void DeactivateStep4() {
		if (TutorialStep4.activeSelf) {
			if (Step4TimeSlider.value > 0) {
				VibrationManager.Instance.VibrateWarning();
			}
			else {
				StopStep4Star();
				TutorialStep4.SetActive(false);
				TutorialPanelRootGOLeft.gameObject.SetActive(false);
				GameplayManager.Instance.IsUsingIgnoreArea = false;
				GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
			}
		}
	}

	/// <summary>
	/// Each tap checks steps in the order 1, 3, 4, 5. Step 1 has no timer, so the first tap passes
	/// it at once and shows step 2.
	/// </summary>
	private void OnTapDown(Vector2 position) {
		if (TutorialStep1BeforeTouch.activeSelf) {
			TutorialStep1BeforeTouch.SetActive(false);
			StopCoroutine("CRT1");
			TutorialStep2AfterTouch.SetActive(true);

			DidPassStep1 = true;
			PlayerPrefs.SetInt(PPKey_TutorialStep1, 1);
		}

		if (TutorialStep3AfterLifeLoss.activeSelf) {
			if (Step3TimeSlider.value > 0) {
				VibrationManager.Instance.VibrateWarning();
			}
			else {
				StopStep3Star();
				TutorialStep3AfterLifeLoss.SetActive(false);
				TutorialPanelRootGOLeft.gameObject.SetActive(false);
				GameplayManager.Instance.IsUsingIgnoreArea = false;
				GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
			}
		}

		// DeactivateStep4 and DeactivateStep5 do nothing unless their panel is active, so calling
		// both on every tap is harmless.
		DeactivateStep4();

		DeactivateStep5();
	}

	/// <summary>
	/// During the tutorial this hides the level prefix, bottom text and score objects, disables
	/// scoring, and labels level 0 with the localized "TUTORIAL" word. Otherwise it restores all of
	/// these and unsubscribes, so the restore happens only on the first setup that is not a
	/// tutorial.
	/// </summary>
	void OnSetupGameplayDone(bool didWin, bool keepScore) {
		if (GameplayManager.Instance.IsPlayingTutorial) {
			if (GameplayManager.Instance.CurrentLevelIndex == 0) {
				Text gameOverLevelText = GameplayUI.Instance.LevelTextGameOver;

				string tempString = Lang.Instance().getWord("TUTORIAL");
				GameplayUI.Instance.LevelText.text = tempString;
				gameOverLevelText.text = tempString;
			}

			LevelTextPrefixGO.SetActive(false);

			GameplayBottomTextRootGO.SetActive(false);

			if (!DidPassStep1) {
				TutorialPanelRootGOLeft.gameObject.SetActive(true);
				TutorialStep1BeforeTouch.SetActive(true);

				GameplayUI.Instance.LevelDotsRootRootObject.SetActive(false);

				StartCoroutine("CRT1");

				// Stays set until a step-closing path or the first setup that is not a tutorial
				// clears it.
				GameplayManager.Instance.IsUsingIgnoreArea = true;
			}

			GameplayScoreGO.SetActive(false);

			WinStateScoreGO.SetActive(false);

			LoseStateScoreGO.SetActive(false);

			ScoreManager.Instance.IsScoringAllowed = false;
		}
		else {
			GameplayUI.Instance.LevelDotsRootRootObject.SetActive(true);
			LevelTextPrefixGO.SetActive(true);
			GameplayBottomTextRootGO.SetActive(true);
			GameplayManager.Instance.IsUsingIgnoreArea = false;
			GameplayManager.Instance.OnSetupGameplayDone.RemoveListener(OnSetupGameplayDone);
			GameplayScoreGO.SetActive(true);

			WinStateScoreGO.SetActive(true);

			LoseStateScoreGO.SetActive(true);

			ScoreManager.Instance.IsScoringAllowed = true;
		}
	}
}
