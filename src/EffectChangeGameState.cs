/*
 * Execute asks the assigned state's own state machine to switch to that state.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectChangeGameState : MonoBehaviour
{
    public State GameState;

    public void Execute()
    {
        GameState.MyStateMachine.ChangeState(GameState);
    }
}
