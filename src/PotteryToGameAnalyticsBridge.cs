/*
 * Forwards gameplay events to the analytics bridge. Session start reports a progression start, and
 * game start, win and game over report the current level index as a start, win or loss.
 */
using UnityEngine;

public class PotteryToGameAnalyticsBridge : MonoBehaviour
{
    public GameAnalyticsBridge GameAnalyticsBridge;

    private void Start()
    {
        // Subscribing in Start needs GameplayManager.Instance to exist by then; this class never
        // removes these listeners.
        GameplayManager.Instance.OnSessionStart.AddListener(OnSessionStart);
        GameplayManager.Instance.OnGameOver.AddListener(OnGameOverListener);
        GameplayManager.Instance.OnGameStart.AddListener(OnGameStartListener);
        GameplayManager.Instance.OnGameWon.AddListener(OnGameWonListener);
    }

    private void OnGameStartListener(int currentLevelIndex)
    {
        GameAnalyticsBridge.ReportProgressionStartLevel(currentLevelIndex);
    }

    private void OnGameWonListener(int currentLevelIndex)
    {
        GameAnalyticsBridge.ReportProgressionWinLevel(currentLevelIndex);
    }

    private void OnSessionStart()
    {
        GameAnalyticsBridge.ReportProgressionStart();
    }

    private void OnGameOverListener(int currentLevelIndex)
    {
        GameAnalyticsBridge.ReportProgressionLoseLevel(currentLevelIndex);
    }
}
