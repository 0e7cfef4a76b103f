/*
 * Registers the component with the gameplay manager singleton whenever enabled, and unregisters it
 * when disabled.
 */
using UnityEngine;

public class GameplayRegisteredObject : MonoBehaviour
{
    public bool IsRegistered;

    private void OnEnable()
    {
        IsRegistered = true;
        GameplayManager.Instance.Register(this);
    }

    private void OnDisable()
    {
        if(IsRegistered)
        {
            IsRegistered = false;
            var m = GameplayManager.Instance;

            // Skips unregistering when no manager instance exists at disable time.
            if(m != null)
            {
                m.Unregister(this);
            }
        }
    }
}
