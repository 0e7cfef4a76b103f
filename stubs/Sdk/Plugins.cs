// Plain stand-ins for outside Unity plug-ins the scripts use: Malee's ReorderableArray (a serializable list
// wrapper), MoreMountains NiceVibrations (haptics, logged only) and PaperPlaneTools' RateBox (logged only).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Malee
{
    [Serializable]
    public class ReorderableArray<T> : IEnumerable<T>
    {
        public List<T> array = new List<T>();

        public T this[int index] { get => array[index]; set => array[index] = value; }
        public int Count => array.Count;
        public int Length => array.Count;
        public void Add(T item) => array.Add(item);
        public bool Remove(T item) => array.Remove(item);
        public void Clear() => array.Clear();
        public IEnumerator<T> GetEnumerator() => array.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => array.GetEnumerator();
    }
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact, None }

    public static class MMVibrationManager
    {
        static bool _iOSHapticsInitialized;

        public static void Haptic(HapticTypes type) => Debug.Log("Haptic: " + type);
        public static void iOSInitializeHaptics() { _iOSHapticsInitialized = true; Debug.Log("Haptic: iOS haptics initialized"); }
        public static void iOSReleaseHaptics() { _iOSHapticsInitialized = false; Debug.Log("Haptic: iOS haptics released"); }
    }
}

namespace PaperPlaneTools
{
    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();
        public void ForceShow() => Debug.Log("RateBox: shown");
    }
}
