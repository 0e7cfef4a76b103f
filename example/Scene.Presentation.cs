// The scene's presentation parts: the haptics test panel, the localized labels and images with their
// assigners, the font test label, and the palette buttons wired to the ColorDataSO asset's calls.
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Piece = LocalizationUITextAssignMultipleKey.LocalizationPiece;

public partial class Scene
{
    partial void BuildPresentation(Transform managers)
    {
        var menu = Find("MenuPanel").transform;

        // Haptics test panel: the mode slider spans the HapticTypes values, the delay is in seconds.
        var haptics = Add<TestVibrationManagerUI>("TestVibrationManagerUI", menu);
        haptics.VibrationManager = Find("VibrationManager").GetComponent<VibrationManager>();
        haptics.ModeSlider = Slider("HapticModeSlider", haptics.transform, 0f, (float)HapticTypes.None);
        haptics.ModeSlider.value = (float)HapticTypes.LightImpact;
        haptics.ModeText = Label("HapticModeText", haptics.transform);
        haptics.ModeDelaySlider = Slider("HapticDelaySlider", haptics.transform, 0.05f, 1f);
        haptics.ModeDelaySlider.value = 0.25f;
        haptics.ModeDelayText = Label("HapticDelayText", haptics.transform);

        // Localized labels: Unity texts and TextMesh Pro texts, plain, with raw and with localized params.
        TextAssign(Label("MenuTitleLabel", menu), "UI_menu_title");
        TextAssign(Label("VersionLabel", menu), "UI_menu_version").Params = new[] { Application.version };
        var language = TextAssign(Tmp("LanguageLabel", menu), "UI_menu_language");
        language.Params = new[] { "UI_language_name" };
        language.LocalizeParameters = true;
        TextAssign(Label("PausedTitleLabel", Find("PausedPanel").transform), "UI_gameplay_pause");
        foreach (var (button, key) in new[] { ("PlayButton", "UI_menu_play"), ("PauseMenuButton", "UI_pause_menu"), ("ContinueButton", "UI_won_continue"),
                     ("SecondChanceButton", "UI_gameover_secondchance"), ("GameOverContinueButton", "UI_gameover_continue"), ("GameOverMenuButton", "UI_gameover_menu") })
            TextAssign(Tmp(button.Replace("Button", "Label"), Find(button).transform), key);
        var resume = Tmp("ResumeLabel", Find("ResumeButton").transform).gameObject.AddComponent<LocalizationInputKeyUITextAssign>();
        resume.Text = resume.GetComponent<TextMeshProUGUI>();
        resume.NoneKey = "UI_pause_resume";
        var wonTitle = Tmp("WonTitleLabel", Find("LevelWonPanel").transform).gameObject.AddComponent<LocalizationUITextAssignMultipleKey>();
        wonTitle.Text = wonTitle.GetComponent<TextMeshProUGUI>();
        wonTitle.Pieces = new List<Piece> { new Piece { KeyOrRawValue = "UI_menu_title", IsKey = true }, new Piece { KeyOrRawValue = " - " },
            new Piece { KeyOrRawValue = "UI_won_title", IsKey = true } };
        var brand = Tmp("BrandLabel", menu);
        brand.text = "Belvaren";
        brand.gameObject.AddComponent<LocalizationUIFontOnlyAssign>().Text = brand;
        var logo = Add<Image>("MenuLogo", menu).gameObject.AddComponent<LocalizationSpriteUIImageAssign>();
        logo.Image = logo.GetComponent<Image>();
        logo.ContentKey = "SPR_menu_logo";

        // Font test label: the arrow keys cycle its font through a few font assets.
        var fontTest = Add<TestChangeTMProUIFont>("FontTestLabel", menu);
        fontTest.Text = fontTest.gameObject.AddComponent<TextMeshProUGUI>();
        fontTest.Text.text = "Aa";
        foreach (var font in new[] { "LiberationSans SDF", "Roboto SDF", "Bangers SDF" })
        {
            var asset = ScriptableObject.CreateInstance<TMP_FontAsset>();
            asset.name = font;
            fontTest.FontAssetList.Add(asset);
        }
        fontTest.Text.font = fontTest.FontAssetList[0];

        // Palette tools: buttons whose click events call the ColorDataSO asset, as a UI event can.
        var palette = Resources.Load<ColorDataSO>("ColorDataSO");
        var tools = Go("PaletteTools", Canvas).transform;
        Button("PaletteFromSceneButton", tools, palette.CacheColorsFromScene);
        Button("PaletteFromCurrentButton", tools, palette.CacheColorsFromCurrentColorData);
        Button("PaletteApplyButton", tools, palette.SetColorsToColorManagerCurrentColorData);
    }

    static TextMeshProUGUI Tmp(string name, Transform parent) => Add<TextMeshProUGUI>(name, parent);

    static LocalizationUITextAssign TextAssign(Graphic label, string key)
    {
        var assign = label.gameObject.AddComponent<LocalizationUITextAssign>();
        assign.ContentKey = key;
        assign.UseUnityText = label is Text;
        assign.UnityText = label as Text;
        assign.Text = label as TextMeshProUGUI;
        return assign;
    }
}
