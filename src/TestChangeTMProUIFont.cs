/*
 * Cycles a TextMeshPro label through a list of fonts with the left and right arrow keys, wrapping
 * around at both ends.
 */
using UnityEngine;
using TMPro;

public class TestChangeTMProUIFont : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public int CurrentFontIndex;
    public System.Collections.Generic.List<TMP_FontAsset> FontAssetList = new System.Collections.Generic.List<TMP_FontAsset>();

    public void NextFont()
    {
        CurrentFontIndex = (CurrentFontIndex + 1) % FontAssetList.Count;
        SetCurrentFont();
    }
    public void PrevFont()
    {
        // Adding Count keeps the value non-negative before the modulo, e.g. index 0 with 3 fonts
        // gives (0-1+3)%3 = 2.
        CurrentFontIndex = (CurrentFontIndex -1 + FontAssetList.Count) % FontAssetList.Count;
        SetCurrentFont();
    }

    private void SetCurrentFont()
    {
        Text.font = FontAssetList[CurrentFontIndex];
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            PrevFont();
        if (Input.GetKeyDown(KeyCode.RightArrow))
            NextFont();
    }
}
