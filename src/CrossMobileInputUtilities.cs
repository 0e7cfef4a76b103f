/*
 * Returns the first touch position while any touch is active, otherwise the mouse position, in
 * screen pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class CrossMobileInputUtilities
{
    public static Vector3 GetFirstMouseTouchPosition
    {
        get
        {
            if(Input.touchCount > 0) return Input.GetTouch(0).position;

            return Input.mousePosition;
        }
    }
}
