/*
 * Applies the current palette to the scene: the background line renderer, the pottery, reference,
 * wheel and wall materials, the particle color, the pick image and the front pot material. A
 * palette is copied into CurrentColorData, then SetCurrentColorDataToScene pushes it out; override
 * flags replace the background or pottery gradient with two fixed colors. Where no baked texture
 * exists, textures are generated through ColorDataManager and kept in private fields, and the old
 * one is destroyed before each replacement and in OnDestroy. In play, Awake ties palette changes
 * to level events and a danger-color blink to lost lives.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ColorRuntimeManager : MonoBehaviour
{
    private static ColorRuntimeManager _instance;
    /// <summary>
    /// Found lazily with FindObjectOfType and cached; null when the scene has no instance, which
    /// ColorDataSO checks before use.
    /// </summary>
    public static ColorRuntimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ColorRuntimeManager>();
            }

            return _instance;
        }
    }

    [Header("Materials To Color")]
    public LineRenderer BackgroundLineRenderer;
    public Material PotteryMaterial, PotteryReferenceMaterial;
    public Material PotteryWheelMaterial;
    public ParticleSystem PotteryParticleSystem;
    public Image PickUIImage;
    public Material FrontPotReferenceMaterial;
    public Material PotteryWallMaterial;
    /// <summary>
    /// Rebuilt from PotteryWallGradient on every SetCurrentColorDataToScene call, destroyed before
    /// replacement and in OnDestroy.
    /// </summary>
    private Texture2D _currentPotteryWallTexture;

    public Material BlinkingTargetCylinderMaterial;
    public Color BlinkingDefaultColor = Color.green;
    public Color BlinkingDangerColor = Color.red;
    public float BlinkingDuration = 0.25f;

    public Gradient BlinkGradient;

    [Header("Sculpt Only Mode")]
    public MeshRenderer SculptOnlyRenderer;
    public Material SculptOnlyMaterial, NoSculptOnlyMaterial;

    /// <summary>
    /// When set, RefreshBGColor and RefreshCylColor build a two-key gradient from the matching
    /// override colors instead of reading CurrentColorData.
    /// </summary>
    [Header("Color Overrides")]
    public bool IsOverrideBGColor;
    public bool IsOverrideCylColor;

    public Color OverrideTopBGColor = Color.white;
    public Color OverrideBottomBGColor = Color.white;

    public Color OverrideTopCylColor = Color.white;
    public Color OverrideBottomCylColor = Color.white;

    [Header("Current Data")]
    public ColorData CurrentColorData;
    /// <summary>
    /// Awake subscribes to gameplay events and applies the first palette only when this is true.
    /// </summary>
    public bool UsedInRuntime;

    // This can be either Gradient generated from current CD, or Color combination override
    private Texture2D _currentPotteryMultiplyTexture;
    private Texture2D _currentPotteryWheelMultiplyTexture;
    public void RefreshBGColor()
    {
        if (IsOverrideBGColor)
        {
            BackgroundLineRenderer.colorGradient = GradFromColors(OverrideTopBGColor, OverrideBottomBGColor);
        }
        else
        {
            BackgroundLineRenderer.colorGradient = CurrentColorData.BackgroundGradient.Clone();
        }
    }

    /// <summary>
    /// c0 sits at time 0 and c1 at time 1; alpha keys are left as the new Gradient sets them.
    /// </summary>
    public static Gradient GradFromColors(Color c0, Color c1)
    {
        Gradient g = new Gradient();
        g.colorKeys = new GradientColorKey[]
        {
            new GradientColorKey(c0, 0),
            new GradientColorKey(c1, 1),
        };

        return g;
    }

    public void RefreshCylColor()
    {
        if (IsOverrideCylColor)
        {
            // Destroy is not allowed outside play mode, so in the editor the previous generated
            // texture is only dropped.
            if (_currentPotteryMultiplyTexture != null)
            {
                if (Application.isPlaying)
                    Destroy(_currentPotteryMultiplyTexture);

                _currentPotteryMultiplyTexture = null;
            }

            // The bottom color is passed first, so it lands at time 0, which
            // GenerateTextureFromGradient writes into the bottom row.
            _currentPotteryMultiplyTexture = ColorDataManager.Instance.GenerateTextureFromGradient(GradFromColors(OverrideBottomCylColor, OverrideTopCylColor));

            PotteryMaterial.SetTexture("_MainTex", _currentPotteryMultiplyTexture);
            PotteryMaterial.SetColor("_Color", CurrentColorData.ParticleColor);
            PotteryReferenceMaterial.SetTexture("_MainTex", _currentPotteryMultiplyTexture);
        }
        else
        {
            // A baked texture is assigned directly; a texture is generated from PotteryGradient
            // only when it is null.
            if (CurrentColorData.PotteryGradientTexture != null)
            {
                PotteryMaterial.SetTexture("_MainTex", CurrentColorData.PotteryGradientTexture);
                PotteryMaterial.SetColor("_Color", CurrentColorData.ParticleColor);
                PotteryReferenceMaterial.SetTexture("_MainTex", CurrentColorData.PotteryGradientTexture);
            }
            else
            {
                if (_currentPotteryMultiplyTexture != null)
                {
                    if (Application.isPlaying)
                        Destroy(_currentPotteryMultiplyTexture);

                    _currentPotteryMultiplyTexture = null;
                }

                _currentPotteryMultiplyTexture = ColorDataManager.Instance.GenerateTextureFromGradient(CurrentColorData.PotteryGradient);

                PotteryMaterial.SetTexture("_MainTex", _currentPotteryMultiplyTexture);
                PotteryMaterial.SetColor("_Color", CurrentColorData.ParticleColor);
                PotteryReferenceMaterial.SetTexture("_MainTex", _currentPotteryMultiplyTexture);
            }
        }
    }

    public void SetSculptOnlyMode(bool value)
    {
        // Uses sharedMaterial, so no per-renderer material copy is created.
        SculptOnlyRenderer.sharedMaterial = (value ? SculptOnlyMaterial : NoSculptOnlyMaterial);
    }

    [ContextMenu("Start Blinking")]
    public void StartBlinking()
    {
        // Stopping by name first restarts the timer on each call instead of running two blinks at
        // once; StopCoroutine with a string only stops coroutines started in the same string form,
        // as here.
        StopCoroutine("BlinkingCRT");
        StartCoroutine("BlinkingCRT");
    }

    private void ResetBlinkingColor()
    {
        BlinkingTargetCylinderMaterial.color = BlinkingDefaultColor;
    }

    /// <summary>
    /// Re-applies the danger color each frame until BlinkingDuration seconds of frame time pass,
    /// then restores the default; at 60 fps and 0.25 s that is about 15 frames.
    /// </summary>
    private IEnumerator BlinkingCRT()
    {
        float t = 0;

        while (t < BlinkingDuration)
        {
            BlinkingTargetCylinderMaterial.color = Instance.BlinkingDangerColor;
            t += Time.deltaTime;
            yield return null;
        }

        BlinkingTargetCylinderMaterial.color = BlinkingDefaultColor;
    }

    private void OnDestroy()
    {
        // Generated textures are destroyed and their material slots cleared, so the materials do
        // not keep pointing at destroyed textures.
        if (_currentPotteryMultiplyTexture != null)
        {
            Destroy(_currentPotteryMultiplyTexture);
            _currentPotteryMultiplyTexture = null;
            PotteryMaterial.SetTexture("_MainTex", null);
        }

        if (_currentPotteryWheelMultiplyTexture != null)
        {
            Destroy(_currentPotteryWheelMultiplyTexture);
            _currentPotteryWheelMultiplyTexture = null;
            PotteryWheelMaterial.SetTexture("_MainTex", null);
        }

        if (_currentPotteryWallTexture != null)
        {
            Destroy(_currentPotteryWallTexture);
            _currentPotteryWallTexture = null;
            PotteryWallMaterial.mainTexture = null;
        }
    }

    /// <summary>
    /// Requires CurrentColorData to be set; steps run as background, pottery, wheel, flat colors,
    /// then wall, with override branches delegating to the Refresh methods and the others repeating
    /// their non-override logic inline.
    /// </summary>
    public void SetCurrentColorDataToScene()
    {
        if (IsOverrideBGColor)
        {
            RefreshBGColor();
        }
        else
        {
            BackgroundLineRenderer.colorGradient = CurrentColorData.BackgroundGradient.Clone();
        }

        if (IsOverrideCylColor)
        {
            RefreshCylColor();
        }
        else
        {
            if (CurrentColorData.PotteryGradientTexture != null)
            {
                PotteryMaterial.SetTexture("_MainTex", CurrentColorData.PotteryGradientTexture);
                PotteryMaterial.SetColor("_Color", CurrentColorData.ParticleColor);
                PotteryReferenceMaterial.SetTexture("_MainTex", CurrentColorData.PotteryGradientTexture);
            }
            else
            {
                if (_currentPotteryMultiplyTexture != null)
                {
                    if (Application.isPlaying)
                        Destroy(_currentPotteryMultiplyTexture);

                    _currentPotteryMultiplyTexture = null;
                }

                _currentPotteryMultiplyTexture = ColorDataManager.Instance.GenerateTextureFromGradient(CurrentColorData.PotteryGradient);

                PotteryMaterial.SetTexture("_MainTex", _currentPotteryMultiplyTexture);
                PotteryMaterial.SetColor("_Color", CurrentColorData.ParticleColor);
                PotteryReferenceMaterial.SetTexture("_MainTex", _currentPotteryMultiplyTexture);
            }
        }

        // The wheel has no override: a baked texture wins, otherwise one is generated from
        // PotteryWheelGradient.
        if (CurrentColorData.PotteryWheelGradientTexture != null)
        {
            PotteryWheelMaterial.SetTexture("_MainTex", CurrentColorData.PotteryWheelGradientTexture);
        }
        else
        {
            if (_currentPotteryWheelMultiplyTexture != null)
            {
                if (Application.isPlaying)
                    Destroy(_currentPotteryWheelMultiplyTexture);

                _currentPotteryWheelMultiplyTexture = null;
            }

            _currentPotteryWheelMultiplyTexture = ColorDataManager.Instance.GenerateTextureFromGradient(CurrentColorData.PotteryWheelGradient);
            PotteryWheelMaterial.SetTexture("_MainTex", _currentPotteryWheelMultiplyTexture);
        }

        PotteryParticleSystem.SetColor(CurrentColorData.ParticleColor);
        PickUIImage.color = CurrentColorData.PickColor;
        FrontPotReferenceMaterial.color = CurrentColorData.FrontPotColor;

        // The wall has no baked option, so its texture is regenerated on every call, even when the
        // palette has not changed.
        if (_currentPotteryWallTexture != null)
        {
            if (Application.isPlaying)
                Destroy(_currentPotteryWallTexture);

            _currentPotteryWallTexture = null;
        }

        _currentPotteryWallTexture = ColorDataManager.Instance.GenerateTextureFromGradient(CurrentColorData.PotteryWallGradient);
        PotteryWallMaterial.mainTexture = _currentPotteryWallTexture;
    }

    /// <summary>
    /// With fromScene true, a fresh ColorData is filled from what the scene shows now, leaving the
    /// pottery, wheel and wall gradients and the generated textures unset; material main textures
    /// must be Texture2D or null, or the casts throw.
    /// </summary>
    public void CacheColorsToColorDataSO(ColorDataSO cd, bool fromScene)
    {
        if (fromScene)
        {
            cd.ColorData = new ColorData();

            var d = cd.ColorData;

            d.BackgroundGradient = BackgroundLineRenderer.colorGradient.Clone();
            d.PotteryTexture = (Texture2D)PotteryMaterial.mainTexture;
            d.PotteryWheelTexture = (Texture2D)PotteryWheelMaterial.mainTexture;
            d.ParticleColor = PotteryParticleSystem.GetColor();
            d.PickColor = PickUIImage.color;
            d.FrontPotColor = FrontPotReferenceMaterial.color;
        }
        else
        {
            // With fromScene false, the manager's CurrentColorData is copied, gradients included.
            cd.ColorData = CurrentColorData.Copy();
        }
    }

    /// <summary>
    /// Relies on GameplayManager.Instance existing at Awake; the first palette comes from index 0
    /// as a regular level.
    /// </summary>
    private void Awake()
    {
        if (UsedInRuntime)
        {
            GameplayManager.Instance.OnCurrentLevelIndexChanged.AddListener(OnCurrentLevelNumberChangedListener);
            SetColorDataInstant(ColorDataManager.Instance.GetColorDataForIndex(0, false).ColorData);
            ResetBlinkingColor();
            GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);
        }
        else
        {
            Debug.LogError("ColorRuntimeManager active, but not used in runtime");
        }
    }

    private void OnLivesChanged(int oldLives, int newLives)
    {
        // Only a loss of lives blinks; gains and equal values are ignored.
        if (newLives < oldLives)
        {
            StartBlinking();
        }
    }

    private void OnCurrentLevelNumberChangedListener(int level)
    {
        // The bonus flag is read when the event fires, so it must already reflect the new level.
        ColorDataSO targetCDSO = ColorDataManager.Instance.GetColorDataForIndex(level, GameplayManager.Instance.IsBonusLevel);
        SetColorDataInstant(targetCDSO.ColorData);
    }

    private void SetColorDataInstant(ColorData colorData)
    {
        // Copying gives CurrentColorData its own object, so reassigning its fields leaves the
        // asset's ColorData unchanged.
        CurrentColorData = colorData.Copy();
        SetCurrentColorDataToScene();
    }
}
