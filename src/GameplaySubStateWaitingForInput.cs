/// <summary>
/// Gameplay sub-state with no behaviour beyond its State base.
/// </summary>
public class GameplaySubStateWaitingForInput : State 
{
}
