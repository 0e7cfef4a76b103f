/*
 * Setup state that prepares a level on entry and, while AutoGoToGameplay is set, moves on to
 * gameplay one frame later. It checks whether the previous run ended in a won level or the level
 * is a bonus level, and uses that to choose the SetupGameplay arguments and whether a new session
 * starts. DoResetLevelKeepScore marks a one-shot replay that keeps the score and goes through the
 * post-over state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStateSetup : State
{
    #region Field
    public bool AutoGoToGameplay = true;
    public bool ResetLevelKeepScore;
    public bool ShouldShowInterstitial;
    #endregion

    #region Methods

    public void DoResetLevelKeepScore()
    {
        ShouldShowInterstitial = false;
        ResetLevelKeepScore = true;
        GameLogic.Instance.ChangeState<GameStatePostOver>();
    }

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);
        // True when post-over remembers level-won as the state before it, or when the level is a
        // bonus level. In both cases no new session is started.
        bool CameFromLevelWon = (lastState is GameStatePostOver
            && ((lastState as GameStatePostOver).StateBeforeOver is GameStateLevelWon)) || GameplayManager.Instance.IsBonusLevel;

        if (!CameFromLevelWon)
        {
            GameplayManager.Instance.InvokeSessionStart();
        }

        // The keep-score flag is cleared once it is used, so the following setup takes the normal
        // path.
        if (ResetLevelKeepScore)
        {
            GameplayManager.Instance.SetupGameplay(false, true);
            ResetLevelKeepScore = false;
        }
        else
        {
            GameplayManager.Instance.SetupGameplay(CameFromLevelWon, CameFromLevelWon);
        }

        ShouldShowInterstitial = false;

        if (AutoGoToGameplay)
        {
            StartCoroutine("GoToGameplayCRT");
        }
    }

    IEnumerator GoToGameplayCRT()
    {
        // Waits one frame, so the switch to gameplay happens after OnStateStart has returned
        // rather than inside it.
        yield return null;
        GameLogic.Instance.ChangeState<GameStateGameplay>();
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
    }
    #endregion
}
