/*
 * Scrolls a material's main texture offset every frame, then restores the starting offset when the
 * object is destroyed, so the material does not keep the scrolled value.
 */
using UnityEngine;

public class MaterialPan : MonoBehaviour
{
    public Material MaterialToPan;

    private void Start()
    {
        _currentOffset = _initialPan = MaterialToPan.mainTextureOffset;
    }

    public float SpeedFactor = 1f;
    public Vector2 PanSpeed = new Vector2(1f, 0f);
    private Vector2 _initialPan = Vector2.zero;
    private Vector2 _currentOffset = Vector2.zero;
    
    private void Update()
    {
        // The offset grows by PanSpeed × SpeedFactor per second without bound. For example, (1,0)
        // with a factor of 0.5 moves 0.5 in x each second.
        _currentOffset += PanSpeed * (SpeedFactor * Time.deltaTime);
        MaterialToPan.mainTextureOffset = _currentOffset;
    }

    private void OnDestroy()
    {
        MaterialToPan.mainTextureOffset = _initialPan;
    }
}
