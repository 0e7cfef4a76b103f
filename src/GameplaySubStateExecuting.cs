/// <summary>
/// Gameplay sub-state that, on entry, runs the base start logic then calls the manager's Progress.
/// </summary>
public class GameplaySubStateExecuting : State 
{
    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);
        GameplayManager.Instance.Progress();
    }
}
