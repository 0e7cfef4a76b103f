using UnityEngine;

public class StateAsStateMachine : State {

    [Header("EditTime")]
    public StateMachine MySubStateMachine;

    public override void CustomInitialize() {
        base.CustomInitialize();
        // Cleared before Initialize so the sub-machine is driven from OnStateUpdate below.
        MySubStateMachine.UpdateMachineInMonoUpdate = false;// This can be ceriticized as being jank, but for an inital jam level im adding this variable to state machine to take it out of the heirarchy like this.
        MySubStateMachine.Initialize();
    }

    public override void OnStateUpdate(float t) {
        base.OnStateUpdate(t);
        // The sub-machine steps with the same t while this state is updated.
        MySubStateMachine.MachineUpdate(t);
    }
}
