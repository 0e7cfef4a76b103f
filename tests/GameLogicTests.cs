using UnityEngine;
using Xunit;

public class GameLogicTests
{
    [Fact]
    public void ChangeStateEndsTheOldStateFirstAndPostOverRemembersTheStateBefore()
    {
        Engine.Reset();
        var go = new GameObject("Logic");
        go.SetActive(false);
        var won = go.AddComponent<GameStateLevelWon>();
        var postOver = go.AddComponent<GameStatePostOver>();
        won.ObjectToActivate = new GameObject("WonPanel");
        var machine = go.AddComponent<StateMachine>();
        machine.States.Add(won);
        machine.States.Add(postOver);
        machine.InitialState = won;
        go.SetActive(true);
        machine.Initialize();
        State changedFrom = null;
        machine.OnStateChanged.AddListener((from, to) => changedFrom = from);

        machine.ChangeState<GameStatePostOver>();

        Assert.False(won.ObjectToActivate.activeSelf);
        Assert.Same(won, changedFrom);
        Assert.Same(won, postOver.StateBeforeOver);
        Assert.Same(machine, postOver.MyStateMachine);
    }
}
