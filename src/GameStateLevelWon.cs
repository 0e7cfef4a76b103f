/*
 * Game state for a won level: on start it spawns an optional prefab under the GameplayManager's
 * transform.
 */
using UnityEngine;

public class GameStateLevelWon : State
{
    public GameObject PrefabToInstantiateOnWin;

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);

        // An unassigned prefab skips spawning.
        if (PrefabToInstantiateOnWin)
        {
            Instantiate(PrefabToInstantiateOnWin, GameplayManager.Instance.transform);
        }
    }
    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
    }
}
