/*
 * Post-game-over state that records the preceding state before base start logic runs.
 */
using UnityEngine;

public class GameStatePostOver : State
{
    public State StateBeforeOver;


    public override void OnStateStart(State lastState)
    {
        StateBeforeOver = lastState;
        base.OnStateStart(lastState);
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
    }
}
