/*
 * Connects gameplay events to haptics. Start subscribes to GameplayManager events, and each
 * handler plays one fixed haptic type. Continuous carving feedback is a coroutine that is started
 * by name when deformation starts and stopped by name when it ends. Awake sets the static
 * Instance, which TutorialManager calls for warning vibrations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.NiceVibrations;

/// <summary>
/// Maps gameplay events to Nice Vibrations haptics. iOS haptics are initialised in Awake and
/// released in OnDestroy.
/// </summary>
public class VibrationManager : MonoBehaviour {

	#region Singleton
	/// <summary>
	/// Assigned in Awake, which runs before the Start methods of objects loaded together, so it is
	/// set by the time those methods run.
	/// </summary>
	public static VibrationManager Instance;
	private void Awake() {
		Instance = this;
		MMVibrationManager.iOSInitializeHaptics();
	}
	#endregion

	protected virtual void OnDestroy() {
		MMVibrationManager.iOSReleaseHaptics();
	}

	public float ContinuousVibrationDelay = .25f;
	public HapticTypes ContinuousVibrationMode = HapticTypes.LightImpact;

	void Start() {
		GameplayManager.Instance.OnGameOver.AddListener(OnGameOver);
		GameplayManager.Instance.OnGameWonExtra.AddListener(OnGameWonExtra);
		GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);
		GameplayManager.Instance.OnClayDeformationStart.AddListener(OnClayDeformationStart);
		GameplayManager.Instance.OnClayDeformationEnd.AddListener(OnClayDeformationEnd);
	}

	public void VibrateWarning() {
		MMVibrationManager.Haptic(HapticTypes.Warning);
	}

	void OnClayDeformationStart() {
		Debug.Log("HAPTICS - start carving vibration");
		StartCoroutine("CarvingCRT");
	}

	void OnClayDeformationEnd() {
		Debug.Log("HAPTICS - end carving vibration");
		StopCoroutine("CarvingCRT");
	}

	/// <summary>
	/// The WaitForSeconds is created once from the delay at start, so changing
	/// ContinuousVibrationDelay mid-run has no effect. It pulses at once and then every 0.25 s by
	/// default, about four pulses a second.
	/// </summary>
	IEnumerator CarvingCRT() {
		WaitForSeconds wfs = new WaitForSeconds(ContinuousVibrationDelay);
		while (true) {
			Debug.Log("HAPTICS - carving vibrate");
			MMVibrationManager.Haptic(ContinuousVibrationMode);
			yield return wfs;
		}
	}

	void OnLivesChanged(int oldLives, int newLives) {
		// Only a loss that leaves lives above zero gives a warning; a drop to 0 plays nothing
		// here.
		if (newLives < oldLives && newLives > 0) {
			MMVibrationManager.Haptic(HapticTypes.Warning);
		}
	}

	void OnGameWonExtra(bool isPerfect) {
		if (isPerfect) {
			MMVibrationManager.Haptic(HapticTypes.Success);
		}
		else {
			MMVibrationManager.Haptic(HapticTypes.LightImpact);
		}
	}

	void OnGameOver(int currentLevelIndex) {
		MMVibrationManager.Haptic(HapticTypes.Failure);
	}
}
