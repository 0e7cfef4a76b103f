using UnityEngine;

public static class RandomUtilities {
    /// <summary>
    /// A random value between range.x and range.y (both inclusive).
    /// </summary>
    public static float Rnd(Vector2 range) {
        return Random.Range(range.x, range.y);
    }
}
