/*
 * Events with zero, one or two arguments, built alike: a list of delegates, called in the order
 * they were added, with duplicates kept.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// An event whose listeners may add or remove listeners (themselves included) while it is invoked:
/// Invoke walks a snapshot of the listeners.
/// </summary>
public class SafeEvent {
    private readonly List<Action> _listeners = new List<Action>();

    public void AddListener(Action listener) {
        _listeners.Add(listener);
    }

    public void RemoveListener(Action listener) {
        // Removes only the first equal delegate and leaves any other copies; a listener that is
        // not in the list is ignored.
        _listeners.Remove(listener);
    }

    public void Invoke() {
        // A listener added during this call waits for the next Invoke, and one removed during it
        // still runs now; an exception from a listener skips the ones after it.
        foreach (var listener in _listeners.ToArray()) {
            listener();
        }
    }
}

public class SafeEvent<T> {
    private readonly List<Action<T>> _listeners = new List<Action<T>>();

    public void AddListener(Action<T> listener) {
        _listeners.Add(listener);
    }

    public void RemoveListener(Action<T> listener) {
        _listeners.Remove(listener);
    }

    public void Invoke(T arg) {
        foreach (var listener in _listeners.ToArray()) {
            listener(arg);
        }
    }
}

public class SafeEvent<T1, T2> {
    private readonly List<Action<T1, T2>> _listeners = new List<Action<T1, T2>>();

    public void AddListener(Action<T1, T2> listener) {
        _listeners.Add(listener);
    }

    public void RemoveListener(Action<T1, T2> listener) {
        _listeners.Remove(listener);
    }

    public void Invoke(T1 arg1, T2 arg2) {
        foreach (var listener in _listeners.ToArray()) {
            listener(arg1, arg2);
        }
    }
}
