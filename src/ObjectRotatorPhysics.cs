using UnityEngine;

/// <summary>
/// Класс для того, чтобы цилиндры вращались вокруг своей оси.
/// </summary>
public class ObjectRotatorPhysics : MonoBehaviour
{
    /// <summary>
    /// Величина вращения в секунду.
    /// </summary>
    public Vector3 RotationSpeed = new Vector3(0, 1, 0);

    /// <summary>
    /// Реф на рб.
    /// </summary>
    private Rigidbody _myRB;
    
    /// <summary>
    /// Получаем ссылку на Rigidbody.
    /// </summary>
    void Start() {
        _myRB = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Занимаемся указанным функционалом.
    /// </summary>
    void FixedUpdate() {
        // Speeds are degrees per second per axis; the default turns 1 degree per second about Y,
        // 0.02 per 0.02-second step.
        _myRB.MoveRotation(_myRB.rotation * Quaternion.Euler(RotationSpeed * Time.fixedDeltaTime));
    }
}
