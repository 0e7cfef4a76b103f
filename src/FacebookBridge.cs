/*
 * Start logs an error about a missing debug symbol. The other callbacks do nothing, except
 * OnHideUnity, which logs the shown state.
 */
using UnityEngine;

public class FacebookBridge : MonoBehaviour
{
    // for apps which need to handle their own initialization
    public bool IsSelfInitializing = false;

    private void Start()
    {
        // Passing gameObject makes the console entry select this object.
        Debug.LogError("EXO_FB not added to debug symbols", gameObject);
    }


    private void OnInitComplete()
    {
    }


    void OnHideUnity(bool isGameShown)
    {
        Debug.Log("OnHideUnity isGameShown: " + isGameShown.ToString());
    }


    private void OnApplicationPause(bool pauseStatus)
    {
    }
}
