/*
 * Tests drive a TestGame through its Run command strings, then check the level rules by reading
 * GameplayManager, MeshDeform and PlayerPrefs state. Each test builds its own TestGame in a using
 * block, and most pass TutorialDone so play starts past the tutorial before StartLevel is called.
 * The Targets helper reads the target rings of whatever level index is current, so it only gives
 * the level under test once that level has loaded. TutorialStepTests walks tutorial steps three to
 * five in one ordered run, where each stage depends on the state the one before it left.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the level loop rests on: target curves, progress reports, winning, lives and bonus levels.</summary>
public class LevelRuleTests
{
    /// <summary>
    /// Looks the level data up by the current index on each call, so after a retry or continue it
    /// returns the newly loaded level's rings. ToArray takes a snapshot of the struct values to
    /// compare against later.
    /// </summary>
    static Vector3[] Targets(TestGame game) =>
        LevelDataManager.Instance.GetLevelDataForIndex(game.Scene.GameplayManager.CurrentLevelIndex).TargetModelData.GetRingVertices().ToArray();

    [Fact]
    public void ARetriedLevelReloadsItsSavedCurveAndTheNextLevelGetsANewOne()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        var first = Targets(game);
        // Snapshot of the stored curve at level start. The retries must leave it unchanged, and
        // the win must replace it.
        var savedCurve = PlayerPrefs.GetString("PPKey_LevelCurve");

        // A retry rebuilds the curve from the saved times and values alone, so every retry gets the same rings.
        game.Scene.GameplayManager.SetNewLives(0);
        // Zero lives ends the game. The game-over continue button then retries the level, and
        // three frames let the retried level load before its rings are read.
        game.Run("frames 2", "click GameOverContinueButton", "frames 3");
        var retried = Targets(game);
        // The first retry compares heights only, while the second compares whole vectors against
        // the first retry's rings.
        Assert.Equal(first.Select(r => r.y), retried.Select(r => r.y));
        game.Scene.GameplayManager.SetNewLives(0);
        game.Run("frames 2", "click GameOverContinueButton", "frames 3");
        Assert.Equal(retried, Targets(game));
        Assert.Equal(savedCurve, PlayerPrefs.GetString("PPKey_LevelCurve"));

        // CarveAll wins the level, and continuing loads index 1, which must store a new curve and
        // record 1 under PPKey_LevelIndexForCurve.
        game.CarveAll();
        game.Run("click ContinueButton", "frames 3");
        Assert.NotEqual(savedCurve, PlayerPrefs.GetString("PPKey_LevelCurve"));
        Assert.Equal(1, PlayerPrefs.GetInt("PPKey_LevelIndexForCurve"));
    }

    [Fact]
    public void EachProgressThresholdIsReportedOnceAndTheLevelIsWonOnlyWithEveryRingInside()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        var gm = game.Scene.GameplayManager;
        int reports = 0;
        // Counts every report event. Carving past all thresholds must fire at least one and at
        // most one per entry of DifferencePercentagesToReport, so no threshold fires twice.
        gm.OnReportDifferenceAchieved.AddListener(() => reports++);
        var clay = gm.ModifyingMeshController.MeshDeform;
        var targets = Targets(game);
        // The untouched clay must leave some rings outside; otherwise the later 1f check would
        // prove nothing.
        Assert.True(clay.PercentageOfRingsInside(targets) < 1f);

        game.CarveAll();
        Assert.InRange(reports, 1, gm.DifferencePercentagesToReport.Count);
        Assert.Equal(1f, clay.PercentageOfRingsInside(targets));

        // Halving z on ring 10 moves that target toward the vertical axis. The clay, carved for
        // the full targets, then no longer holds that ring inside, so the fraction falls below 1.
        var oneOutside = targets.ToArray();
        oneOutside[10].z *= 0.5f;
        Assert.True(clay.PercentageOfRingsInside(oneOutside) < 1f);
    }

    [Fact]
    public void AClayCopyAskedForBeforeAwakeIsMadeOnEnableOnlyOnce()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        var go = new GameObject("LateClay");
        go.SetActive(false);
        var filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = TestGame.Get<MeshFilter>("Clay").sharedMesh;
        var deform = go.AddComponent<MeshDeform>();
        deform.MeshFilter = filter;
        deform.CopyInitialMeshToMeshCopy();
        go.SetActive(true);
        var copy = deform.MeshCopy;
        Assert.NotNull(copy);
        // A second disable and enable runs OnEnable again, and Assert.Same requires that it keeps
        // the first copy rather than making a new one.
        go.SetActive(false);
        go.SetActive(true);
        Assert.Same(copy, deform.MeshCopy);
    }

    [Fact]
    public void CarvingTooDeepCostsALifeOnlyPastTheGraceTime()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        game.Run("press 560 900");
        // The drag runs from y 900 to 1300 in 5-pixel steps within the grace time, so lives stay
        // at 3.
        for (int y = 900; y <= 1300; y += 5) game.Run($"move 560 {y}");
        Assert.Equal(3, game.Scene.GameplayManager.CurrentLives);

        // After 600 idle frames the grace time has passed, and the drag back up to 700 costs
        // exactly one life.
        game.Run("frames 600");
        for (int y = 1300; y >= 700; y -= 5) game.Run($"move 560 {y}");
        Assert.Equal(2, game.Scene.GameplayManager.CurrentLives);
    }

    [Fact]
    public void OnlyExactlyZeroLivesEndsTheGame()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        var gm = game.Scene.GameplayManager;

        // A negative count is not treated as zero: the state stays GameStateGameplay, and only 0
        // switches to GameStateGameOver.
        gm.SetNewLives(-1);
        Assert.IsType<GameStateGameplay>(game.Scene.GameLogic.CurrentState);

        gm.SetNewLives(0);
        Assert.IsType<GameStateGameOver>(game.Scene.GameLogic.CurrentState);
    }

    [Fact]
    public void EveryFifthLevelIsABonusLevel()
    {
        using var game = new TestGame();
        var gm = game.Scene.GameplayManager;
        // Range(0, 16) covers indices 0 to 15. The zero-based indices 4, 9 and 14 are the fifth,
        // tenth and fifteenth levels, and 15 must not be a bonus level.
        Assert.Equal(new[] { 4, 9, 14 }, Enumerable.Range(0, 16).Where(gm.IsIndexBonusLevel));
    }
}

public class TutorialStepTests
{
    [Fact]
    public void LaterTutorialStepsOpenOnTheirEventsAndCloseOnATapOnlyAfterTheirTimers()
    {
        using var game = new TestGame();
        game.StartLevel();
        var gm = game.Scene.GameplayManager;
        // With zero grace time, the first short drag costs a life at once, taking lives from 3 to
        // 2, and that loss opens TutorialStep3.
        gm.AllowedCarveTimeWithoutTakingLife = 0f;
        game.Run("press 620 900", "move 620 910", "release", "frames 2");
        Assert.Equal(2, gm.CurrentLives);
        Assert.True(Scene.Find("TutorialStep3").activeSelf);

        // A tap right after the step opens is ignored. After 130 frames the same tap closes it,
        // and the step is saved as done.
        game.Run("press 300 900", "release");
        Assert.True(Scene.Find("TutorialStep3").activeSelf);
        game.Run("frames 130", "press 300 900", "release");
        Assert.False(Scene.Find("TutorialStep3").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialStep3"));

        // Game over opens TutorialStep4, which is saved as done after 130 frames with no tap.
        gm.SetNewLives(0);
        Assert.True(Scene.Find("TutorialStep4").activeSelf);
        game.Run("frames 130");
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialStep4"));

        // A 10-second grace time lets the continued level be carved without losing lives.
        // OverrideNextLevelIndex 4 sends the next continue to a bonus level, where step 5 opens.
        gm.AllowedCarveTimeWithoutTakingLife = 10f;
        game.Run("click GameOverContinueButton", "frames 3");
        game.CarveAll(620);
        gm.OverrideNextLevelIndex = 4;
        game.Run("click ContinueButton", "frames 3");
        Assert.True(gm.IsBonusLevel);
        Assert.True(Scene.Find("TutorialStep5").activeSelf);
        game.Run("frames 130", "press 300 900", "release");
        Assert.False(Scene.Find("TutorialStep5").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialStep5"));
    }
}
