/*
 * Gameplay state that runs its own sub-state machine of executing and waiting-for-input phases.
 * Entering from setup or post-over resets that sub-machine to its initial phase, and every entry
 * except a return from pause calls GameplayManager.GameStart. The context-menu methods let the
 * editor jump between sub-states or on to the level-won and game-over states.
 */
using UnityEngine;

public class GameStateGameplay : StateAsStateMachine
{
    public override void CustomInitialize()
    {
        base.CustomInitialize();
    }

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);

        // Only a fresh level resets the sub-states, so a return from any other state, such as
        // pause, keeps the current phase.
        if (lastState is GameStateSetup || lastState is GameStatePostOver)
        {
            MySubStateMachine.ResetToInitialState();
        }

        // Coming back from pause skips GameStart, so resuming does not start the game a second
        // time.
        if (!(lastState is GameStatePaused))
        {
            GameplayManager.Instance.GameStart();
        }

    }
    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
    }

    [ContextMenu("GoToExecuting")]
    public void GoToExecuting()
    {
        // Goes through GameLogic's registered gameplay state instead of this, so it acts on the
        // instance GameLogic holds.
        GameLogic.Instance.GetState<GameStateGameplay>().MySubStateMachine.ChangeState<GameplaySubStateExecuting>();
    }
    [ContextMenu("GoToWaitingForInput")]

    public void GoToWaitingForInput()
    {
        GameLogic.Instance.GetState<GameStateGameplay>().MySubStateMachine.ChangeState<GameplaySubStateWaitingForInput>();
    }

    [ContextMenu("GoToLevelWon")]
    public void GoToLevelWon()
    {
        GameLogic.Instance.ChangeState<GameStateLevelWon>();
    }

    [ContextMenu("GoToGameOver")]
    public void GoToGameOver()
    {
        GameLogic.Instance.ChangeState<GameStateGameOver>();
    }
}
