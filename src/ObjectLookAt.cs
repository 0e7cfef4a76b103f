using UnityEngine;

/// <summary>
/// Класс для того, чтобы объект поворачивался к указанному трансформу.
/// </summary>
public class ObjectLookAt : MonoBehaviour
{
    /// <summary>
    /// Ссылка на трансформ, на который нужно смотреть.
    /// </summary>
    public Transform LookAtObject;

    /// <summary>
    /// Занимаемся указанным функционалом.
    /// </summary>
    public void LookAt() {
        // Points the forward axis at the target once; call again after either object moves.
        transform.LookAt(LookAtObject);
    }
}
