/*
 * Drives the game through TestGame and checks what a player would see or hear: palettes on the
 * scene's materials and textures, audio volumes and pitch, haptic pulses, localized labels, fonts
 * and sprites, and the localization parser. Each test builds a TestGame from a prefs JSON string
 * (a fresh file, TutorialDone or AtLevel), feeds it host commands or invokes managers directly,
 * and then asserts on scene objects, the singleton managers, the captured log lines and the Errors
 * list. Log checks compare whole lines, or line prefixes, exactly.
 */
using System.Linq;
using MoreMountains.NiceVibrations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PresentationTests
{
    /// <summary>
    /// Counts only log lines equal to the whole string, so a line with extra text after it is not
    /// counted.
    /// </summary>
    static int Count(TestGame game, string line) => game.Log.Count(l => l == line);

    /// <summary>
    /// Compares the colour channels after rounding each to two decimal places, so alpha is ignored
    /// and small differences from texture sampling still pass.
    /// </summary>
    static void Near(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 2);
        Assert.Equal(expected.g, actual.g, 2);
        Assert.Equal(expected.b, actual.b, 2);
    }


    /// <summary>The palette as the scene shows it: every coloured part and each generated texture's ends.</summary>
    static void AssertShown(ColorData palette)
    {
        var colors = ColorRuntimeManager.Instance;
        // Only the first two gradient keys are compared.
        Near(palette.BackgroundGradient.colorKeys[0].color, colors.BackgroundLineRenderer.colorGradient.colorKeys[0].color);
        Near(palette.BackgroundGradient.colorKeys[1].color, colors.BackgroundLineRenderer.colorGradient.colorKeys[1].color);
        foreach (var (material, gradient) in new[] { (colors.PotteryMaterial, palette.PotteryGradient), (colors.PotteryReferenceMaterial, palette.PotteryGradient),
                     (colors.PotteryWheelMaterial, palette.PotteryWheelGradient), (colors.PotteryWallMaterial, palette.PotteryWallGradient) })
        {
            // Row 0 of each generated texture should hold the gradient's start and the top row its
            // end.
            var texture = (Texture2D)material.mainTexture;
            Near(gradient.Evaluate(0f), texture.GetPixel(0, 0));
            Near(gradient.Evaluate(1f), texture.GetPixel(0, texture.height - 1));
        }
        Near(palette.ParticleColor, colors.PotteryParticleSystem.GetColor());
        Near(palette.ParticleColor, colors.PotteryMaterial.color);
        Near(palette.PickColor, colors.PickUIImage.color);
        Near(palette.FrontPotColor, colors.FrontPotReferenceMaterial.color);
    }

    [Fact]
    public void J8_EachLevelShowsItsPaletteTheBonusLevelTheBonusPaletteALostLifeBlinksAndThePaletteButtonsReachTheAsset()
    {
        // AtLevel(3) saves level index 3, so the scene should open on palette slot 3.
        using var game = new TestGame(TestGame.AtLevel(3));
        var palettes = ColorDataManager.Instance;
        AssertShown(palettes.ColorDataSOList[3].ColorData);

        game.StartLevel();
        game.Run("menu GameplayManager Game Won", "frames 40", "click ContinueButton", "frames 5");
        // Continuing after a forced win from level index 3 moves to index 4, which then shows the
        // bonus palette.
        Assert.Equal(4, game.Scene.GameplayManager.CurrentLevelIndex);
        AssertShown(palettes.ColorDataSOForBonusLevel.ColorData);

        game.CarveTooDeep();
        Assert.Equal(2, game.Scene.GameplayManager.CurrentLives);
        // The target blinks red while the life is lost, then settles back to green.
        Assert.Contains("Material TargetBlink: _Color = RGBA(1.000, 0.000, 0.000, 1.000)", game.Log);
        Assert.Equal(Color.green, ColorRuntimeManager.Instance.BlinkingTargetCylinderMaterial.color);

        // The asset is loaded before the buttons are pressed so the same object can be read back
        // afterwards.
        var asset = Resources.Load<ColorDataSO>("ColorDataSO");
        game.Run("click PaletteFromCurrentButton", "click PaletteApplyButton");
        // Taking the current palette and applying it should leave the shown bonus palette
        // unchanged.
        AssertShown(palettes.ColorDataSOForBonusLevel.ColorData);
        game.Run("click PaletteFromSceneButton");
        // Taking colours from the scene writes them into the loaded asset, so its colours now
        // match the bonus palette.
        Near(palettes.ColorDataSOForBonusLevel.ColorData.PickColor, asset.ColorData.PickColor);
        Near(palettes.ColorDataSOForBonusLevel.ColorData.FrontPotColor, asset.ColorData.FrontPotColor);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void J9_EffectsAndTheClayLoopPlayAtTheSliderVolumeAndTheLoopStopsAtOnceOnAWin()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        // At a slider value of 0.2, the music follows the slider exactly, while the clay loop sits
        // lower, at 0.16.
        game.Run("frames 2", "slide VolumeSlider 0.2");
        var audio = AudioManager.Instance;
        var loop = audio.AudioSourceClayDeformationLoop;
        Assert.Equal(0.2f, audio.AudioSourceMusic.volume, 3);
        Assert.Equal(0.16f, loop.volume, 3);

        // Holding a press on the clay keeps the loop playing at its slider-derived volume, and
        // releasing pauses it at volume 0.
        game.Run("click PlayButton", "frames 3", "press 600 900", "frames 20");
        Assert.True(loop.isPlaying);
        Assert.Equal(0.16f, loop.volume, 3);
        game.Run("release", "frames 20");
        Assert.False(loop.isPlaying);
        Assert.Equal(0f, loop.volume);
        game.Run("frames 40");
        game.CarveAll();

        Assert.Contains("state GameStateLevelWon", game.Run("show"));
        foreach (var sound in new[] { "session_start vol 0.20", "game_start vol 0.20", "progress_report vol 0.14", "game_won_perfect vol 0.20" })
            Assert.Contains("Audio Effects: PlayOneShot " + sound, game.Log);
        Assert.Contains(game.Log, l => l.StartsWith("Audio ClayLoop: Play clay_loop"));
        Assert.Contains(game.Log, l => l.StartsWith("Audio ClayLoop: UnPause clay_loop"));
        Assert.Contains("Audio ClayLoop: pitch 1.122", game.Log);
        // The win sound's log index splits the log. The last clay-loop line before it must already
        // be the pause, so the loop stops before the win sound plays. If the sound never logged,
        // IndexOf gives -1, Take yields nothing and Last throws.
        int won = game.Log.IndexOf("Audio Effects: PlayOneShot game_won_perfect vol 0.20");
        Assert.Equal("Audio ClayLoop: Pause clay_loop vol 0.00", game.Log.Take(won).Last(l => l.StartsWith("Audio ClayLoop")));
        Assert.Contains("Haptic: Success", game.Log);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void J10_TheTestPanelSetsTheCarvingPulsesAndLossesTutorialTapsAndAnImperfectWinVibrate()
    {
        using var game = new TestGame();
        // Mode slider value 6 should select HeavyImpact, and the text shows the delay to two
        // decimals.
        var shown = game.Run("frames 2", "slide HapticModeSlider 6", "slide HapticDelaySlider 0.5", "show");
        Assert.Contains("HapticModeText: HeavyImpact", shown);
        Assert.Contains("HapticDelayText: 0.50", shown);
        Assert.Equal(HapticTypes.HeavyImpact, VibrationManager.Instance.ContinuousVibrationMode);
        Assert.Equal(0.5f, VibrationManager.Instance.ContinuousVibrationDelay);

        game.Run("click PlayButton", "frames 3", "press 600 900", "frames 40", "release", "frames 60");
        // A 40-frame hold with a 0.5 delay should give exactly two continuous HeavyImpact pulses.
        Assert.Equal(2, Count(game, "Haptic: HeavyImpact"));

        // Fresh prefs mean the tutorial is still running. The too-deep stroke costs a life and one
        // Warning pulse.
        game.CarveTooDeep(700);
        Assert.Equal(2, game.Scene.GameplayManager.CurrentLives);
        Assert.Equal(1, Count(game, "Haptic: Warning"));
        // A tap during the tutorial adds a second Warning pulse.
        game.Run("press 700 330", "release");
        Assert.Equal(2, Count(game, "Haptic: Warning"));

        game.Run("frames 150", "press 700 330", "release", "frames 5");
        game.CarveAll();
        Assert.Contains("state GameStateLevelWon", game.Run("show"));
        // This win is not perfect, unlike the one in J9, so it should give one LightImpact pulse
        // and not Success.
        Assert.Equal(1, Count(game, "Haptic: LightImpact"));

        // The second level played starts one carving pulse a stroke, not one per level set up.
        game.Log.Clear();
        game.Run("click ContinueButton", "frames 3", "press 600 900", "frames 5", "release", "frames 5");
        Assert.Equal(1, Count(game, "HAPTICS - start carving vibration"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void J11_LabelsFontsAndSpritesFollowEachLanguageChangeWhichIsSavedAndTheArrowKeysCycleTheTestFont()
    {
        using var game = new TestGame();
        var shown = game.Run("frames 2", "show");
        foreach (var label in new[] { "MenuTitleLabel: Pottery", "PlayLabel: Play", "LanguageLabel: Language: English", "VersionLabel: Version 1.0", "VolumeText: 音量" })
            Assert.Contains(label, shown);
        Assert.Equal("menu_logo_en", TestGame.Get<Image>("MenuLogo").sprite.name);

        shown = game.Run("click NextLanguageButton", "show");
        foreach (var label in new[] { "MenuTitleLabel: Poterie", "PlayLabel: Jouer", "LanguageLabel: Langue : Français", "BrandLabel: Belvaren" })
            Assert.Contains(label, shown);
        Assert.Equal("fr", PlayerPrefs.GetString("language"));
        Assert.Equal("menu_logo_fr", TestGame.Get<Image>("MenuLogo").sprite.name);
        Assert.Equal("LiberationSans SDF (fr)", TestGame.Get<TextMeshProUGUI>("PlayLabel").font.name);
        Assert.Equal("LiberationSans SDF (fr)", TestGame.Get<TextMeshProUGUI>("BrandLabel").font.name);

        shown = game.Run("click PlayButton", "frames 3", "click PauseButton", "show");
        foreach (var label in new[] { "PausedTitleLabel: Pause", "ResumeLabel: Reprendre", "PauseMenuLabel: Menu" })
            Assert.Contains(label, shown);

        shown = game.Run("click PauseMenuButton", "frames 2", "click PrevLanguageButton", "show");
        Assert.Contains("PlayLabel: Play", shown);
        Assert.Equal("en", PlayerPrefs.GetString("language"));
        Assert.Equal("Paused", TestGame.Get<Text>("PausedTitleLabel").text);

        game.Run("key LeftArrow");
        Assert.Equal("Bangers SDF", TestGame.Get<TextMeshProUGUI>("FontTestLabel").font.name);
        game.Run("key RightArrow", "key RightArrow");
        Assert.Equal("Roboto SDF", TestGame.Get<TextMeshProUGUI>("FontTestLabel").font.name);
        Assert.Empty(game.Errors);

        // A restart starts in the saved language and keeps it saved.
        using var restarted = new TestGame("{\"language\":{\"type\":\"string\",\"value\":\"fr\"}}");
        Assert.Contains("PlayLabel: Jouer", restarted.Run("frames 2", "show"));
        Assert.Equal("fr", PlayerPrefs.GetString("language"));
    }

    [Fact]
    public void PaletteIndicesSkipBonusLevelsAndGeneratedTexturesRunFromTheBottomRow()
    {
        using var game = new TestGame();
        var palettes = ColorDataManager.Instance;
        var list = palettes.ColorDataSOList;
        // Each pair is a level index and the list slot the test expects. For example, 5 and 10
        // both expect slot 0, and 7 expects slot 2.
        foreach (var (index, palette) in new[] { (0, 0), (3, 3), (5, 0), (7, 2), (10, 0), (13, 3) })
            Assert.Same(list[palette], palettes.GetColorDataForIndex(index, false));
        Assert.Same(palettes.ColorDataSOForBonusLevel, palettes.GetColorDataForIndex(9, true));

        var texture = palettes.GenerateTextureFromGradient(ColorRuntimeManager.GradFromColors(Color.red, Color.blue));
        // The texture is one pixel wide and 512 rows tall, running from the first colour at the
        // bottom to the second at the top.
        Assert.Equal((1, 512), (texture.width, texture.height));
        Near(Color.red, texture.GetPixel(0, 0));
        Near(Color.blue, texture.GetPixel(0, 511));
        // Row 255 sits at 255/511 ≈ 0.499 along the gradient. This rounds to the 0.5 midpoint
        // under Near's two-decimal check.
        Near(Color.Lerp(Color.red, Color.blue, 0.5f), texture.GetPixel(0, 255));
    }

    [Fact]
    public void APitchStepNeedsMinAudioChangeTimeSinceTheLastAndALossToZeroLivesGivesNoLifeLostSoundOrWarning()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        var audio = AudioManager.Instance;
        var start = game.Scene.GameplayManager.OnClayDeformationStart;
        // The first start after the level begins steps the pitch index to 1.
        start.Invoke();
        Assert.Equal(1, audio.CurrentPitchIndex);
        game.Run("frames 20");
        // A start 20 frames after the first step comes too soon and leaves the pitch at index 1.
        start.Invoke();
        Assert.Equal(1, audio.CurrentPitchIndex);
        Assert.Equal(1f, audio.AudioSourceClayDeformationLoop.pitch);
        game.Run("frames 12");
        // After 32 frames in all, the gap has passed and the pitch steps to index 2, at 1.122.
        start.Invoke();
        Assert.Equal(2, audio.CurrentPitchIndex);
        Assert.Equal(1.122f, audio.AudioSourceClayDeformationLoop.pitch, 3);

        // Three losses in a row: the first two each play life_lost and a Warning pulse, and the
        // last plays game_over and a Failure pulse instead.
        for (int i = 0; i < 3; i++) game.Scene.GameplayManager.LoseALife();
        game.Run("frames 2");
        Assert.Equal(2, game.Log.Count(l => l.StartsWith("Audio Effects: PlayOneShot life_lost")));
        Assert.Equal(2, Count(game, "Haptic: Warning"));
        Assert.Contains(game.Log, l => l.StartsWith("Audio Effects: PlayOneShot game_over"));
        Assert.Contains("Haptic: Failure", game.Log);
    }

    [Fact]
    public void TheParserSkipsCommentsTurnsNewlineTokensIntoLinesKeepsTheFirstOfADuplicateAndLogsBadLines()
    {
        using var game = new TestGame();
        // The log is cleared first so the count below holds only what this load logs.
        game.Log.Clear();
        // The language's folder points at the test's own faulty file for this one load.
        var language = LocalizationDataManager.Instance.GetLanguageDataForIndex(0);
        var folder = language.RootFolderLocation;
        // The path is restored right after the load, so the other tests still read the normal
        // files.
        language.RootFolderLocation = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data", "Localization");
        var loaded = LocalizationDataManager.Instance.LoadLanguage(0);
        language.RootFolderLocation = folder;

        Assert.DoesNotContain(loaded.Keys, k => k.StartsWith("#"));
        // A newline token in the value becomes Environment.NewLine.
        Assert.Equal("Three mistakes and" + System.Environment.NewLine + "you lose the level", loaded["UI_step"]);
        // UI_great appears twice in the file. The first value is kept, and the second gives the
        // line-4 warning.
        Assert.Equal("Great!", loaded["UI_great"]);
        Assert.False(loaded.ContainsKey("this line has no delimiter"));
        Assert.Contains(game.Log, l => l.StartsWith("Warning line in file ui\" line 4") && l.Contains("Key = \"UI_great\""));
        Assert.Contains(game.Log, l => l.StartsWith("Invalid line in file ui\" line 5 \"this line has no delimiter\""));
        // Exactly two messages: the duplicate warning and the line without a delimiter.
        Assert.Equal(2, game.Log.Count);
    }

    [Fact]
    public void AMissingKeyGivesTheKeyBackAndParamsAreFormattedRawOrLocalized()
    {
        using var game = new TestGame();
        game.Run("frames 2");
        var localization = LocalizationRuntimeManager.Instance;
        // A missing key comes back as the key itself. With no parameters, this logs no error.
        Assert.Equal("UI_missing", localization.GetCurrentLanguageValueForKey("UI_missing"));
        Assert.Empty(game.Errors);
        // The same lookup with parameters logs a "Value not found" error naming language index 0.
        Assert.Equal("UI_missing", localization.GetCurrentLanguageValueForKey("UI_missing", null, "x"));
        Assert.Contains(game.Errors, e => e.StartsWith("Value not found for language index 0 and key \"UI_missing\""));

        var label = TestGame.Get<LocalizationUITextAssign>("LanguageLabel");
        // By default, parameters are inserted as raw strings.
        label.SetupKeyAndLocalize("UI_score_format", new[] { "UI_language_name" });
        Assert.Equal("Score: UI_language_name", label.Text.text);
        // With the flag set, each parameter is itself looked up, so UI_language_name becomes
        // English.
        label.SetupKeyAndLocalize("UI_score_format", null, true);
        Assert.Equal("Score: English", label.Text.text);
    }
}
