/*
 * Receives messages from Android native code through a Java interface proxy and forwards each one
 * unchanged to AdsManagerInfo.ReceiveJavaMessage.
 */
using UnityEngine;

public class ExActivityListener : AndroidJavaProxy
{
    public ExActivityListener() : base("com.quaterel.cnjymnq.ExActivityListener") { }

    public void sendToUnity(string message)
    {
        Debug.Log("==============" + message);
        AdsManagerInfo.Instance.ReceiveJavaMessage(message);
    }
}
