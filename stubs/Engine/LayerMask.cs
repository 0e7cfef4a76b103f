// Plain stand-in for the Unity engine's LayerMask API, written for this project's scripts.
using System;

namespace UnityEngine
{
    // Layer names come from a small static table holding Unity's built-in layers; more can be added
    // with SetLayerName.
    [Serializable]
    public struct LayerMask
    {
        int _mask;

        static readonly string[] Names = new string[32];

        static LayerMask()
        {
            Names[0] = "Default";
            Names[1] = "TransparentFX";
            Names[2] = "Ignore Raycast";
            Names[4] = "Water";
            Names[5] = "UI";
        }

        public int value { get => _mask; set => _mask = value; }

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int intVal) { LayerMask m; m._mask = intVal; return m; }

        public static void SetLayerName(int layer, string layerName)
        {
            if (layer >= 0 && layer < 32) Names[layer] = layerName;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (Names[i] != null && Names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
