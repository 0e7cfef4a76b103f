using UnityEngine;

/// <summary>
/// Класс для того, чтобы цилиндры вращались вокруг своей оси.
/// </summary>
public class ObjectRotator : MonoBehaviour
{
    /// <summary>
    /// Величина вращения в секунду.
    /// </summary>
    public float YRotationSpeed;
    
    /// <summary>
    /// Закэшированная ссылка на трансформ.
    /// </summary>
    protected Transform _transform;

    /// <summary>
    /// Кэшируем трансформ.
    /// </summary>
    void Awake() {
        _transform = transform;
    }

    /// <summary>
    /// Занимаемся указанным функционалом.
    /// </summary>
    void Update() {
        // Multiplying on the right spins about the object's own Y axis; 90 degrees per second at
        // 60 fps adds 1.5 degrees a frame.
        _transform.localRotation *= Quaternion.Euler(
            0,
            YRotationSpeed * Time.deltaTime,
            0);
    }
}
