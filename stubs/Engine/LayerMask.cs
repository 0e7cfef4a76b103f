// Plain stand-in for the Unity engine's LayerMask API, written for this project's scripts.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int _mask;

        public int value => _mask;

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int intVal) { LayerMask m; m._mask = intVal; return m; }
    }
}
