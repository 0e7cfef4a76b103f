/*
 * Recolors two UI images on a node: the background shows whether the node is selected and the fill
 * shows whether it is active, each switching between two colors set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelAreaNode : MonoBehaviour
{
    public Color BGSelectedColor = Color.white;
    public Color BGDeselectedColor = Color.gray;

    public Image BGImage;

    public Color FillActiveColor = Color.green;
    public Color FillInactiveColor = Color.gray;

    public Image FillImage;

    public void SetBGSelected(bool value)
    {
        BGImage.color = value ? BGSelectedColor : BGDeselectedColor;
    }

    public void SetFillActive(bool value)
    {
        FillImage.color = value ? FillActiveColor : FillInactiveColor;
    }
}
