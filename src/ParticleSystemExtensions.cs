/*
 * Gets and sets a particle system's constant start colour through its main module, a struct whose
 * setters still apply.
 */
using UnityEngine;

public static class ParticleSystemExtensions {
    public static void SetColor(this ParticleSystem particleSystem, Color color) {
        var main = particleSystem.main;
        main.startColor = color;
    }

    public static Color GetColor(this ParticleSystem particleSystem) {
        return particleSystem.main.startColor.color;
    }
}
