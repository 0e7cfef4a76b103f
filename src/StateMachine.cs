/*
 * Switches between the State objects in States. Each change calls OnStateEnd on the old state and
 * OnStateStart on the new one, then raises OnStateChanged with (previous, new). Initialize must
 * run first to give each state a reference to this machine; it optionally enters InitialState.
 * Update forwards the frame time to the current state unless that is turned off.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateMachine : MonoBehaviour {
    public State InitialState;
    public List<State> States = new List<State>();

    //runtime
    [Header("Runtime")]
    public State LastState;
    public State CurrentState;
    public SafeEvent<State, State> OnStateChanged { get; } = new SafeEvent<State, State>();

    [Header("EditTime")]
    public bool UpdateMachineInMonoUpdate = true;
    public bool ResetToInitialStateInInitialize = true;

    public void Initialize() {
        for (int i = 0; i < States.Count; i++) {
            States[i].Initialize(this);
        }

        if (ResetToInitialStateInInitialize) {
            ResetToInitialState();
        }
    }

    public void ResetToInitialState() {
        ChangeState(InitialState);
    }

    /// <summary>
    /// Requires Unique States names!
    /// </summary>
    public void ChangeState<T>()where T:State {
        for (int i = 0; i < States.Count; i++) {
            var newState = States[i];
            // The match is on the exact runtime type, so subclasses do not match, and only the
            // first state of a given type can be reached.
            if (typeof(T) == newState.GetType()) {
                ChangeState(newState);
                return;
            }
        }
        Debug.LogError("No State of type " + typeof(T).ToString());
    }

    public void ChangeState(State newState) {
        //can't force reenter
        if (CurrentState == newState) {
            if (newState != null) {
                Debug.LogWarning("Discarded attempt to change to the same state: " + newState.GetType().ToString());
            }
            return;
        }

        if (CurrentState != null) {
            CurrentState.OnStateEnd(newState);
        }

        //change & init
        LastState = CurrentState;
        CurrentState = newState;
        CurrentState.OnStateStart(LastState);

        // LastState is already updated when listeners run, so it matches the first event argument.
        OnStateChanged.Invoke(LastState, CurrentState);
    }

    /// <summary>
    /// Requires Unique States names!
    /// </summary>
    public T GetState<T>() where T : State {
        for (int i = 0; i < States.Count; i++) {
            if (States[i].GetType() == typeof(T)) {
                return (T)States[i];
            }
        }

        return null;
    }

    private void Update() {
        if (UpdateMachineInMonoUpdate) {
            MachineUpdate(Time.deltaTime);
        }
    }

    /// <summary>
    /// This is public so that, with UpdateMachineInMonoUpdate off, a caller can drive the current
    /// state with its own time step.
    /// </summary>
    public void MachineUpdate(float t) {
        if (CurrentState != null) {
            CurrentState.OnStateUpdate(t);
        }
    }
}
