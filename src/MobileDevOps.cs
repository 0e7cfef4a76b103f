using UnityEngine;

/// <summary>
/// Has no behaviour and can be attached without effect.
/// </summary>
public class MobileDevOps : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
