/*
 * Tests play the level loop through the scene by sending TestGame command strings and reading back
 * the text that show returns, the game log, PlayerPrefs and scene objects. Each test builds its
 * own TestGame from a prefs JSON string, TutorialDone, AtLevel or nothing, and most call
 * StartLevel before any input. The two Carved overloads count ring vertices cut inward, one from a
 * stored array and one from the live clay, so progress before and after a pause can be compared.
 * Volume reads the current volume of a named AudioSource.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level loop (J1 to J7) played through the scene, then the rules it rests on.</summary>
public class PlayTests
{
    /// <summary>
    /// A ring counts when its height lies strictly between 0.05 and 3.95 and its distance from the
    /// vertical axis is below 0.99. For example, (0.5, 2, 0.5) has a radius of about 0.71 and
    /// counts, while any ring at y 0.05 is left out.
    /// </summary>
    static int Carved(Vector3[] rings) => rings.Count(r => r.y > 0.05f && r.y < 3.95f && new Vector2(r.x, r.z).magnitude < 0.99f);
    static int Carved(GameplayManager gm) => Carved(gm.ModifyingMeshController.MeshDeform.GetRingVertices());

    static float Volume(string source) => Scene.Find(source).GetComponent<AudioSource>().volume;

    [Fact]
    public void MenuLoadsTheSavedVolumeShowsTheHighScoreAndSavesTheVolumeOnLeaving()
    {
        // Each prefs key maps to a type and a value. Only a max score of 42 is stored, so the
        // slider and the music come up at 0.5.
        using var game = new TestGame("{\"PPKey_MaxScore\":{\"type\":\"int\",\"value\":42}}");
        var shown = game.Run("frames 2", "show");

        Assert.Contains("state GameStateMenu", shown);
        Assert.Contains("HighScoreMenu: 42", shown);
        Assert.Equal(0.5f, Scene.Find("VolumeSlider").GetComponent<Slider>().value);
        Assert.Equal(0.5f, Volume("Music"));
        // The ClayLoop volume is 0.8 times the slider value: 0.5 gives 0.4 and 0.8 gives 0.64.
        Assert.Equal(0.4f, Volume("ClayLoop"), 3);

        game.Run("slide VolumeSlider 0.8");
        Assert.Equal(0.8f, Volume("Music"), 3);
        Assert.Equal(0.64f, Volume("ClayLoop"), 3);

        game.Run("click PlayButton");
        // The volume reaches PPKey_Volume when the menu is left with Play.
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("PPKey_Volume"));
    }

    [Fact]
    public void WinningALevelAndContinuingStartsTheNextLevelAndSavesItsIndex()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        // A drag at x 850 from 470 to 1450 in 5-pixel steps carves enough to win. Sixty frames
        // after release, the win state, progress and celebration are up.
        game.Run("press 850 470");
        for (int y = 470; y <= 1450; y += 5) game.Run($"move 850 {y}");
        var shown = game.Run("release", "frames 60", "show");
        Assert.Contains("state GameStateLevelWon", shown);
        Assert.True(Scene.Find("Progress").GetComponent<Slider>().value > 0.5f);
        Assert.Contains(game.Log, l => l.Contains("PlayOneShot progress_report"));
        Assert.NotNull(Scene.Find("WinCelebrationPrefab(Clone)"));

        shown = game.Run("click ContinueButton", "frames 3", "show");

        Assert.Contains("state GameStateGameplay", shown);
        // Index 1 is shown as Level: 2, so the label is the index plus one.
        Assert.Equal(1, game.Scene.GameplayManager.CurrentLevelIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("PPKey_CurrentLevel"));
        Assert.Contains("Level: 2", shown);
        Assert.Contains(game.Log, l => l.Contains("{\"cmd\":\"7\"}"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void LosingEveryLifeEndsTheGameAndContinueRetriesTheSameLevelWithTheScoreReset()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        // Three carves that go too deep take the three starting lives.
        for (int i = 0; i < 3; i++) game.CarveTooDeep();

        var shown = game.Run("show");
        Assert.Contains("state GameStateGameOver", shown);
        Assert.Equal(new Color(1f, 0f, 0f), Scene.Find("Star3").GetComponent<Image>().color);
        Assert.Contains("NewRecordGameOver: NEW RECORD", shown);
        Assert.Contains(game.Log, l => l.Contains("life_lost"));
        Assert.Contains(game.Log, l => l == "Haptic: Failure");

        // Continuing retries index 0 with the score reset and three lives restored.
        shown = game.Run("click GameOverContinueButton", "frames 3", "show");
        Assert.Contains("state GameStateGameplay", shown);
        Assert.Equal(0, game.Scene.GameplayManager.CurrentLevelIndex);
        Assert.Equal(0, game.Scene.ScoreManager.CurrentScore);
        Assert.Equal(3, game.Scene.GameplayManager.CurrentLives);

        // One frame runs before lives are zeroed again. The game-over menu button then returns to
        // the menu.
        game.Run("frames 1");
        game.Scene.GameplayManager.SetNewLives(0);
        shown = game.Run("frames 2", "click GameOverMenuButton", "show");
        Assert.Contains("state GameStateMenu", shown);
    }

    [Fact]
    public void CarvingTicksTheScoreWithFloatingTextsAndAWinAddsTheLifeBonusAndSavesTheRecord()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        // After 3 frames of holding, the score is still 0. The show snapshot taken 30 frames later
        // must already hold a +1 floating text, and the score checks follow 60 more frames.
        game.Run("press 700 600", "frames 3");
        Assert.Equal(0, game.Scene.ScoreManager.CurrentScore);
        var shown = game.Run("frames 30", "show");
        game.Run("frames 60");
        Assert.Contains("FloatingScorePrefab(Clone): +1", shown);
        Assert.True(game.Scene.ScoreManager.CurrentScore > 0);
        Assert.True(Scene.Find("Score").transform.localScale.x > 1f);

        game.CarveAll();
        var score = game.Scene.ScoreManager;
        Assert.Contains("state GameStateLevelWon", game.Run("show"));
        // After the win, the displayed score has caught up with the real one, and that score is
        // saved as the max.
        Assert.Equal(score.CurrentScore, score.DisplayScore);
        Assert.Equal(score.CurrentScore, PlayerPrefs.GetInt("PPKey_MaxScore"));
        Assert.Contains(game.Log, l => l.StartsWith("Audio Effects: PlayOneShot game_won_perfect"));
        Assert.True(Scene.Find("NewRecordWon").activeSelf);
    }

    [Fact]
    public void TheFifthLevelIsABonusLevelWithItsObjectsTitleNumberAndScoreFactor()
    {
        // AtLevel(3) starts at index 3, so winning and continuing reaches index 4, the bonus
        // level.
        using var game = new TestGame(TestGame.AtLevel(3));
        game.StartLevel();
        game.CarveAll();
        game.Run("click ContinueButton", "frames 3");
        int before = game.Scene.ScoreManager.CurrentScore;
        game.Run("press 700 600", "frames 40");
        int gained = game.Scene.ScoreManager.CurrentScore - before;

        var gm = game.Scene.GameplayManager;
        Assert.True(gm.IsBonusLevel);
        Assert.True(Scene.Find("BonusLevelDecoration").activeSelf);
        Assert.False(Scene.Find("NormalLevelDecoration").activeSelf);
        // The Level label reads 1 rather than the 5 that index 4 plus one would give, and
        // LevelPrefix must hold something other than 1.
        Assert.Equal("1", Scene.Find("Level").GetComponent<Text>().text);
        // Each bonus gain is a multiple of ScoreFactorOnBonusLevel: with a factor of 5, gains of 5
        // or 10 pass and 7 fails. At least one factor's worth must be gained.
        Assert.Equal(0, gained % gm.ScoreFactorOnBonusLevel);
        Assert.True(gained >= gm.ScoreFactorOnBonusLevel);
        Assert.NotEqual("1", Scene.Find("LevelPrefix").GetComponent<Text>().text);
    }

    [Fact]
    public void TheFirstPlayIsTheTutorialUntilWonAndItsStepsAreNotShownAgain()
    {
        using var game = new TestGame();
        game.StartLevel();
        var shown = game.Run("show");
        // With no prefs the first level is the tutorial: the score is hidden, step 1 is up and the
        // ignore area is in use.
        Assert.Contains("Level: 指引", shown);
        Assert.DoesNotContain("Score:", shown);
        Assert.True(Scene.Find("TutorialStep1").activeSelf);
        Assert.True(game.Scene.GameplayManager.IsUsingIgnoreArea);

        // A tap closes step 1, opens step 2 and saves step 1 as done.
        game.Run("press 300 900", "release");
        Assert.False(Scene.Find("TutorialStep1").activeSelf);
        Assert.True(Scene.Find("TutorialStep2").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialStep1"));

        game.CarveAll();
        Assert.Contains("state GameStateLevelWon", game.Run("show"));
        // Winning the tutorial saves PPKey_DidPlayTutorial and turns off
        // UseEntireScreehAsIgnoreArea.
        Assert.Equal(1, PlayerPrefs.GetInt("PPKey_DidPlayTutorial"));
        Assert.False(game.Scene.GameplayManager.UseEntireScreehAsIgnoreArea);

        shown = game.Run("click ContinueButton", "frames 3", "show");
        Assert.False(game.Scene.GameplayManager.IsPlayingTutorial);
        Assert.Contains("Score: 0", shown);
        Assert.False(Scene.Find("TutorialStep1").activeSelf);
    }

    [Fact]
    public void PauseFreezesTheLevelAndIgnoresTouchesResumeGoesOnAndMenuTearsItDown()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        // A short drag and 30 frames leave some carving to compare against while paused.
        game.Run("press 700 600", "move 700 610", "release", "frames 30");
        var gm = game.Scene.GameplayManager;
        var carved = gm.ModifyingMeshController.MeshDeform.GetRingVertices().ToArray();
        float time = Time.time;

        // While paused, Time.time stays fixed and a press held for 30 frames carves nothing.
        game.Run("click PauseButton", "press 700 900", "frames 30");
        Assert.Equal(time, Time.time);
        Assert.Equal(carved, gm.ModifyingMeshController.MeshDeform.GetRingVertices());

        var shown = game.Run("release", "click ResumeButton", "frames 2", "show");
        Assert.Contains("state GameStateGameplay", shown);
        Assert.Equal(1f, Time.timeScale);
        // Resuming keeps the carving, and game_start has played only once, so resume does not
        // restart the level.
        Assert.True(Carved(gm) >= Carved(carved) && Carved(carved) > 0);
        Assert.Equal(1, game.Log.FindAll(l => l.Contains("PlayOneShot game_start")).Count);

        shown = game.Run("click PauseButton", "click PauseMenuButton", "show");
        Assert.Contains("state GameStateMenu", shown);
        // Leaving to the menu from pause deactivates the level root and leaves timeScale at 1.
        Assert.False(gm.RootObjectToActivate.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        game.Run("frames 30", "click PlayButton", "frames 3");
        game.CarveAll();
        // Assert.Single fails if the line appears zero or several times across both levels of the
        // session.
        Assert.Single(game.Log, l => l == "Native: {\"cmd\":\"7\"}");
    }
}
