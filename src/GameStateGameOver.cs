/// <summary>
/// Game-over state: entering it re-arms the setup state's automatic jump to gameplay, leaving it
/// unsets up gameplay, and ResetAndGoToMenu switches to the menu.
/// </summary>
public class GameStateGameOver : State
{
    public void ResetAndGoToMenu()
    {
        GameLogic.Instance.ChangeState<GameStateMenu>();
    }

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);
        GameLogic.Instance.GetState<GameStateSetup>().AutoGoToGameplay = true;

    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
        GameplayManager.Instance.GameOverToOtherStateUnsetup();
    }
}
