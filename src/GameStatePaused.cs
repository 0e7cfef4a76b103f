/*
 * Pause state: entry stops scaled time and makes the whole screen the gameplay manager's ignore
 * area; exit undoes both. GoToMenu unsets up gameplay before it switches to the menu.
 */
using UnityEngine;

public class GameStatePaused : State
{

    #region Field
    #endregion

    #region Method
    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);
        // A time scale of 0 stops Time.deltaTime-driven updates until OnStateEnd sets it back to
        // 1.
        Time.timeScale = 0f;
        GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
        Time.timeScale = 1f;
        GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
    }

    public void GoToMenu()
    {
        GameplayManager.Instance.ForceUnsetup();
        GameLogic.Instance.ChangeState<GameStateMenu>();
    }
    #endregion

}
