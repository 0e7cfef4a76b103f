/*
 * Base state that shows ObjectToActivate while active: OnStateStart enables it, OnStateEnd
 * disables it, and subclasses extend the virtual hooks.
 */
using UnityEngine;

public class State : MonoBehaviour {
    [Header("EditTime")]
    public GameObject ObjectToActivate;

    [Header("Runtime")]
    public StateMachine MyStateMachine;

    /// <summary>
    /// Call this before use; it stores the owning machine first, so CustomInitialize overrides can
    /// already use MyStateMachine.
    /// </summary>
    public void Initialize(StateMachine stateMachine) {
        MyStateMachine = stateMachine;
        CustomInitialize();
    }
    public virtual void CustomInitialize() {

    }

    public virtual void OnStateStart(State lastState) {
        if (ObjectToActivate != null) {
            ObjectToActivate.SetActive(true);
        }
    }
    public virtual void OnStateUpdate(float t) {

    }
    public virtual void OnStateEnd(State nextState) {
        if (ObjectToActivate != null) {
            ObjectToActivate.SetActive(false);
        }
    }
}
