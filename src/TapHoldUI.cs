/*
 * Shows a UI rect that follows the finger while the primary button or touch is held and hides it
 * on release, mirroring it horizontally by screen half. GameplayManager can keep it hidden across
 * the whole screen or within a horizontal band. Deactivate hides it and skips input handling for
 * one frame. ToolImage can be switched between a danger colour and an OK colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapHoldUI : MonoBehaviour {
    public RectTransform UIRectTransform;
    public Color ToolDangerColor = Color.red;
    public Color ToolOKColor = Color.white;

    protected Camera _camera;

    protected bool _isRectActive;
    protected GameObject _uiRectGo;
    public bool IsRectActive {
        get { return _isRectActive; }
    }

    public Image ToolImage;

    public void SetColorToDanger() {
        ToolImage.color = ToolDangerColor;
    }
    public void SetColorToOK() {
        ToolImage.color = ToolOKColor;
    }

    private void Start() {
        _camera = GameplayManager.Instance.Camera;
        // Update uses this cached object, and Unity runs Start before the first Update.
        _uiRectGo = UIRectTransform.gameObject;
    }

    private void OnEnable() {
        UIRectTransform.gameObject.SetActive(false);
        _isRectActive = false;
    }
    private void OnDisable() {
        UIRectTransform.gameObject.SetActive(false);
        _isRectActive = false;
    }
    public void Deactivate() {
        UIRectTransform.gameObject.SetActive(false);
        _isRectActive = false;
        // Skipping the next Update keeps a button-down read in that frame from showing the rect
        // again straight after it was hidden.
        _ignoreFrame = true;
    }
    private bool _ignoreFrame;
    private void Update() {
        if (_ignoreFrame) {
            _ignoreFrame = false;
            return;
        }
        // _isRectActive tracks the press itself; the rect's GameObject can be hidden while the
        // press lasts because of the ignore areas below.
        if (_isRectActive) {
            if (Input.GetMouseButtonUp(0)) {
                _isRectActive = false;
                _uiRectGo.SetActive(false);
            }
        }
        else {
            if (Input.GetMouseButtonDown(0)) {
                _isRectActive = true;
                if (!_uiRectGo.activeSelf) {
                    _uiRectGo.SetActive(true);
                }
            }
        }


        if (_isRectActive) {
            UIRectTransform.position = GameplayManager.Instance.GetFingerVectorScreenSpace(
                CrossMobileInputUtilities.GetFirstMouseTouchPosition);


            //scale rect based on side of screen clicked on to mirror it
            var s = UIRectTransform.localScale;
            // A touch on the left half gives scale x 1 and one on the right half gives -1; the
            // scale is written only when the sign changes.
            float targetSignX = CrossMobileInputUtilities.GetFirstMouseTouchPosition.x < Screen.width * .5f ? 1 : -1;
            if (targetSignX != s.x) {
                s.x = targetSignX;
                UIRectTransform.localScale = s;
            }
        }

        if (!_isRectActive) {
            return;
        }

        //areas where ours shouldn't respond or ignore the turn off
        if (GameplayManager.Instance.UseEntireScreehAsIgnoreArea) {
            // This hides the rect on every frame of a held press.
            _uiRectGo.SetActive(false);
        }
        else if (GameplayManager.Instance.IsUsingIgnoreArea) {
            //if inside ignore area - hide the rect
            Vector2 ignoreClickRect = GameplayManager.Instance.IgnoreAreaXRange;
            Vector3 clickPosScreenSpace = CrossMobileInputUtilities.GetFirstMouseTouchPosition;
            // Dividing by screen width makes IgnoreAreaXRange a fraction of the width, e.g. (0.4,
            // 0.6) on a 1080-pixel screen hides the rect between x 432 and x 648.
            clickPosScreenSpace.x /= Screen.width;
            if (ignoreClickRect.x <= clickPosScreenSpace.x && clickPosScreenSpace.x <= ignoreClickRect.y) {
                _uiRectGo.SetActive(false);
            }
            else {
                _uiRectGo.SetActive(true);
            }
        }
    }

}
