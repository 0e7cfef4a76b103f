/*
 * Drives the end-of-level flow. It listens for game state changes and, on each move into
 * GameStatePostOver, either shows an interstitial or goes straight to GameStateSetup, so every
 * branch ends in setup. Reward videos are played through AdsManagerInfo, and their completion
 * callback restarts the level with the score kept, provided the game is still in
 * GameStateGameOver. Start subscribes to GameplayManager and GameLogic events, so both instances
 * must already be findable when it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using PaperPlaneTools;

public class BelvarenDalmevanAdsManager : MonoBehaviour {

	[Header( "Interstitial Settings" )]
	public bool InterstitialUseGameOver = true;
	public bool InterstitialUseGameWon = true;
	public int EveryXGames = 3;
	public float EveryXSeconds = 30f;
	public int CurrentGames;
	public float LastTimeShown;
	public SafeEvent OnInterstitialCompleteEvent = new SafeEvent();
	public SafeEvent<bool> OnRewardVideoCompletedEvent = new SafeEvent<bool>();
	bool _wasGameOverFirstTime;
	public bool IsRewardVideoAvailableFlag;

	static BelvarenDalmevanAdsManager _instance;
	public static BelvarenDalmevanAdsManager Instance {
		get {
			if ( _instance == null ) {
				_instance = FindObjectOfType<BelvarenDalmevanAdsManager>();
			}
			return _instance;
		}
	}

	public Button RewardVideoButton;
	public GameObject RewardVideoButtonRoot;

	public void ShowInterstitial( bool ignoreConditions = false ) {
		OnInterstitialCompleteCallback();
	}

	/// <summary>
	/// Raises the completion event before switching to GameStateSetup, so subscribers run while the
	/// previous state is still current.
	/// </summary>
	void OnInterstitialCompleteCallback() {
		OnInterstitialCompleteEvent.Invoke();
		GameLogic.Instance.ChangeState<GameStateSetup>();
	}

	/// <summary>
	/// Availability is re-read every frame, but interactable is only written while the button is
	/// active in the hierarchy; a hidden button keeps its last value until it is shown again.
	/// </summary>
	void Update() {
		IsRewardVideoAvailableFlag = IsRewardVideoAvailable();
		if ( RewardVideoButton.gameObject.activeInHierarchy ) {
			RewardVideoButton.interactable = IsRewardVideoAvailableFlag;
		}
	}

	public bool IsRewardVideoAvailable() {
		return true;
	}

	public void ShowRewardVideo() {
		AdsManagerInfo.Instance.PlayAdsVideo( OnRewardVideoCompletedCallback );
	}

	/// <summary>
	/// The event always reports true. The level is reset with the score kept only if the game is
	/// still in GameStateGameOver; in any other state an error is logged and the state is left
	/// alone.
	/// </summary>
	void OnRewardVideoCompletedCallback() {
		OnRewardVideoCompletedEvent.Invoke( true );

		if ( GameLogic.Instance.CurrentState is GameStateGameOver ) {
			GameLogic.Instance.GetState<GameStateSetup>().DoResetLevelKeepScore();
		}
		else {
			Debug.LogError( "EXO - OnRewardVideo Callback - Game not in state GameStateGameOver" );
		}

	}

	[ContextMenu( "Test Show Rate Box" )]
	public void TestShowRateBox() {
		RateBox.Instance.ForceShow();
	}

	void Start() {
		CurrentGames = 0;
		LastTimeShown = 0f;

		GameplayManager.Instance.OnPostGameOver.AddListener( OnPostGameOver );
		GameplayManager.Instance.OnPostGameWon.AddListener( OnPostGameWon );

		GameLogic.Instance.OnStateChanged.AddListener( OnStateChanged );
		
	}

	/// <summary>
	/// Only transitions into GameStatePostOver are handled. Coming from a won level, the
	/// interstitial is shown whenever no tutorial is playing. Coming from game over, it also needs
	/// ShouldShowInterstitial on the setup state. Both the tutorial path and the no-interstitial
	/// path jump straight to setup.
	/// </summary>
	void OnStateChanged( State oldState, State newState ) {

		if ( oldState is GameStateLevelWon && newState is GameStatePostOver ) {
			if ( !GameplayManager.Instance.IsPlayingTutorial ) {
				ShowInterstitial();
			}
			else {
				GameLogic.Instance.ChangeState<GameStateSetup>();
			}
		}

		if ( oldState is GameStateGameOver && newState is GameStatePostOver ) {
			if ( !GameplayManager.Instance.IsPlayingTutorial ) {
				if ( GameLogic.Instance.GetState<GameStateSetup>().ShouldShowInterstitial ) {
					ShowInterstitial();
				}
				else {
					GameLogic.Instance.ChangeState<GameStateSetup>();
				}
			}
			else {
				GameLogic.Instance.ChangeState<GameStateSetup>();
			}
		}

	}

	/// <summary>
	/// The flag is set before the state change because OnStateChanged reads it during the
	/// transition when the previous state is GameStateGameOver.
	/// </summary>
	public void SetShowInterstitialAndGoToPostOver() {
		GameLogic.Instance.GetState<GameStateSetup>().ShouldShowInterstitial = true;
		GameLogic.Instance.ChangeState<GameStatePostOver>();
	}

	/// <summary>
	/// The reward video button is hidden during the tutorial and shown otherwise.
	/// </summary>
	void OnPostGameOver() {
		RewardVideoButtonRoot.SetActive( !GameplayManager.Instance.IsPlayingTutorial );
	}

	void OnPostGameWon() {
	}

}
