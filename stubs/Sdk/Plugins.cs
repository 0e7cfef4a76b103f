// Plain stand-ins for outside Unity plug-ins the scripts use: Malee's ReorderableArray (only the serializable
// base type), MoreMountains NiceVibrations (haptics, logged only) and PaperPlaneTools' RateBox (logged only).
using System;
using UnityEngine;

namespace Malee
{
    [Serializable]
    public class ReorderableArray<T>
    {
    }
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact, None }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type) => Debug.Log("Haptic: " + type);
        public static void iOSInitializeHaptics() => Debug.Log("Haptic: iOS haptics initialized");
        public static void iOSReleaseHaptics() => Debug.Log("Haptic: iOS haptics released");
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
