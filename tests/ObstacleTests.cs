/*
 * Tests set the POTTERY_COHORT environment variable before building a TestGame, so the cohort read
 * at startup decides whether arc obstacles appear. They then check the arcs, the tap balance and
 * the cohort mapping. xUnit makes a new instance per test and calls Dispose afterwards, so the
 * field's saved value is put back after each test. Heights sets the arcs up for one level index,
 * reads their world heights and clears them again, so a single ArcSetupableBehaviour can be probed
 * for many levels in a row. Arcs looks the component up afresh on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Cohorts and obstacles (J14) and the tap balance (J15) through the scene, then the rules they rest on.</summary>
public class ObstacleTests : IDisposable
{
    /// <summary>
    /// Read when the instance is constructed, before Game changes the variable. If it was unset,
    /// the null written back in Dispose removes the variable again.
    /// </summary>
    readonly string _cohort = Environment.GetEnvironmentVariable("POTTERY_COHORT");

    public void Dispose() => Environment.SetEnvironmentVariable("POTTERY_COHORT", _cohort);

    static TestGame Game(string cohort, string prefs = TestGame.TutorialDone)
    {
        Environment.SetEnvironmentVariable("POTTERY_COHORT", cohort);
        return new TestGame(prefs);
    }

    static ArcSetupableBehaviour Arcs => Scene.Find("ArcObstacles").GetComponent<ArcSetupableBehaviour>();

    /// <summary>
    /// ToList copies the heights before Clear runs, so the result survives and the next call starts
    /// with no leftover arcs.
    /// </summary>
    static List<float> Heights(ArcSetupableBehaviour arcs, int levelIndex)
    {
        arcs.SetupForLevelIndex(levelIndex);
        var heights = arcs.ArcInstanceList.Select(a => a.transform.position.y).ToList();
        arcs.Clear();
        return heights;
    }

    [Fact]
    public void TheArcsCohortSpinsAnArcThatCostsALifeWhenTouchedAndIsClearedWhenTheLevelIsTornDown()
    {
        using var game = Game("arcs");
        game.StartLevel();

        // Assert.Single fails unless exactly one arc stands. That arc must sit on the danger layer
        // and collide with its own rendered mesh.
        var arc = Assert.Single(Arcs.ArcInstanceList);
        Assert.Equal(Scene.DangerLayer, arc.layer);
        Assert.Same(arc.GetComponent<MeshFilter>().sharedMesh, arc.GetComponent<MeshCollider>().sharedMesh);
        Assert.Equal(-60f, arc.GetComponent<ObjectRotatorPhysics>().RotationSpeed.y);
        float yaw = arc.transform.eulerAngles.y;
        game.Run("frames 30");
        // At -60 degrees per second, the expected turn of -30 over 30 frames implies a 1/60 s step
        // per frame. Adding 360 before the modulo keeps the expectation in 0 to 360, as
        // eulerAngles reports it: a yaw of 10 gives 340.
        Assert.Equal((yaw - 30f + 360f) % 360f, arc.transform.eulerAngles.y, 1);

        // Held at the arc's height, the touch meets the arc once its turn brings it in front of the clay.
        float y = game.Scene.Camera.WorldToScreenPoint(arc.transform.position).y;
        // The 400 held frames give the turning arc time to reach the touch point at x 700.
        game.Run($"press 700 {y:0}", "frames 400", "release");
        Assert.Equal(2, game.Scene.GameplayManager.CurrentLives);
        Assert.Contains("Did hit spike sphere", game.Log);

        // A developer jump sets the new level up without a win or teardown: only its two arcs stand.
        game.Run("hold DevHoldButton", "frames 610", "unhold DevHoldButton", "type DevTargetLevelField 4", "click DevJumpToLevelButton", "frames 3");
        Assert.Equal(2, Arcs.ArcInstanceList.Count);
        // Unity's bool conversion is false for a destroyed object, so the level's first arc must
        // be gone after the jump.
        Assert.False(arc);

        // Leaving through the pause menu tears the level down, which must empty the list and log
        // no errors.
        game.Run("click PauseButton", "click PauseMenuButton", "frames 2");
        Assert.Empty(Arcs.ArcInstanceList);
        Assert.False(arc);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TapsOnEachSideMoveTheSavedBalanceThatStartsFromTheSavedValueAndClearPPResetsIt()
    {
        // AtLevel(13, 2) starts at index 13 with a saved balance of 2, which the tracker must
        // load.
        using var game = Game("", TestGame.AtLevel(13, 2));
        game.StartLevel();
        Assert.Equal(2, TapPositionTracker.Instance.CurrentTapHalfDifference);

        // Each tap at x 300 lowers the balance by one and each tap at x 800 raises it by one: 2 -
        // 3 + 1 = 0. One more left tap gives -1, which is saved at once.
        game.Run("press 300 400", "release", "press 300 400", "release", "press 300 400", "release", "press 800 400", "release");
        Assert.Equal(0, TapPositionTracker.Instance.CurrentTapHalfDifference);
        game.Run("press 300 400", "release");
        Assert.Equal(-1, PlayerPrefs.GetInt("PPKey_TapHalfDifference"));

        // ClearPP zeroes the live value and deletes the key, so GetInt falls back to the default
        // 7.
        game.Run("menu TapPositionTracker ClearPP");
        Assert.Equal(0, TapPositionTracker.Instance.CurrentTapHalfDifference);
        Assert.Equal(7, PlayerPrefs.GetInt("PPKey_TapHalfDifference", 7));
    }

    [Theory]
    [InlineData(14, 2)]
    [InlineData(15, -2)]
    public void OnlyTapsBelowLevel15CountAndANegativeBalanceSpinsTheArcsTheOtherWay(int level, int expected)
    {
        // A saved balance of -2 makes the arc spin at +60, the opposite sign of the -60 in the
        // first arcs test. The level index is then changed before four right taps: at 14 they
        // count, giving -2 + 4 = 2, and at 15 none count, so -2 stays.
        using var game = Game("arcs", TestGame.AtLevel(13, -2));
        game.StartLevel();
        Assert.Equal(60f, Arcs.ArcInstanceList[0].GetComponent<ObjectRotatorPhysics>().RotationSpeed.y);

        game.Scene.GameplayManager.CurrentLevelIndex = level;
        game.Run("press 800 400", "release", "press 800 400", "release", "press 800 400", "release", "press 800 400", "release");

        Assert.Equal(expected, TapPositionTracker.Instance.CurrentTapHalfDifference);
        Assert.Equal(expected, PlayerPrefs.GetInt("PPKey_TapHalfDifference"));
    }

    [Fact]
    public void TheRollSkipsTheEmptyModeOnlyWithTheOverrideAndRebuildsTheSameArcsWithTheRandomStateRestored()
    {
        using var game = Game("arcs");
        game.StartLevel();
        var arcs = Arcs;
        // Removes the level's own arcs first, so every count comes from Heights alone.
        arcs.Clear();

        // The custom modes of the first levels: 1, 1, 2 and 3 hold 1, 1, 2 and 2 arcs.
        Assert.Equal(new[] { 1, 1, 2, 2 }, Enumerable.Range(0, 4).Select(i => Heights(arcs, i).Count));

        // Setting up level 20 twice must give the same heights and leave UnityEngine.Random.state
        // as it was, so the roll is repeatable and restores the shared random state.
        var state = UnityEngine.Random.state;
        Assert.Equal(Heights(arcs, 20), Heights(arcs, 20));
        Assert.Equal(state, UnityEngine.Random.state);

        // Over levels 10 to 39, the roll must give some levels no arcs and some one arc. With
        // SetSkipEmptyData(true), no level may be empty.
        var counts = Enumerable.Range(10, 30).Select(i => Heights(arcs, i).Count).ToList();
        Assert.Contains(0, counts);
        Assert.Contains(1, counts);

        arcs.SetSkipEmptyData(true);
        counts = Enumerable.Range(10, 30).Select(i => Heights(arcs, i).Count).ToList();
        Assert.DoesNotContain(0, counts);
    }

    [Fact]
    public void TheSecondArcGoesOnTheSideOfTheFirstWithMoreRoomAtLeastTheSpacingAway()
    {
        using var game = Game("arcs");
        game.StartLevel();
        var arcs = Arcs;
        arcs.Clear();
        arcs.CustomArcModesList.Clear();
        arcs.ArcModeDataList = new List<ArcModeData> { new ArcModeData { ArcCount = 2, RotationSpeed = 60f } };
        // Dividing by the clay's scaled height turns heights into fractions of it. The checks
        // below take arcs to lie between 0.15 and 0.85, at least 0.15 apart.
        float top = Scene.ClayHeight * game.Scene.GameplayManager.CurrentActiveScale;

        bool below = false, above = false;
        for (int level = 0; level < 40; level++)
        {
            var h = Heights(arcs, level).Select(y => y / top).ToList();
            // The room below the first arc is h0 - 0.15 and the room above is 0.85 - h0. For h0 =
            // 0.6 that is 0.45 against 0.25, so the second arc must lie between 0.15 and 0.45. The
            // 1e-4 slack absorbs float error.
            if (h[0] - 0.15f > 0.85f - h[0])
            {
                below = true;
                Assert.InRange(h[1], 0.15f - 1e-4f, h[0] - 0.15f + 1e-4f);
            }
            else
            {
                above = true;
                Assert.InRange(h[1], h[0] + 0.15f - 1e-4f, 0.85f + 1e-4f);
            }
        }
        // Forty levels must reach both branches, so each placement rule is exercised.
        Assert.True(below && above);

        // A raised cylinder lifts every arc by as much, whatever the scale.
        game.Scene.GameplayManager.CurrentActiveScale = 0.8f;
        var low = Heights(arcs, 20);
        arcs.CylinderRootTransform.position += Vector3.up;
        // Raising CylinderRootTransform by one unit must raise each height by 1, to four decimals,
        // at scale 0.8.
        Assert.All(low.Zip(Heights(arcs, 20)), p => Assert.Equal(p.First + 1f, p.Second, 4));
    }

    [Fact]
    public void TheArcMeshTrianglesReferToItsVerticesAndItsFacesPointOutwards()
    {
        using var game = Game("arcs");
        game.StartLevel();
        var model = Arcs.ArcInstanceList[0].GetComponent<GenerateArcModel>();
        var mesh = model.MeshFilter.sharedMesh;
        var vertices = mesh.vertices;
        // The test takes the mesh to hold eight copies of the point ring, so the vertex count over
        // 8 gives the points per ring.
        int points = vertices.Length / 8;

        // One point per AngleDegreesPerPoint step, rounded up, plus the closing point: a sweep of
        // 0 to 90 at 10 degrees per point gives 9 + 1 = 10.
        Assert.Equal(Mathf.CeilToInt((model.EndAngle - model.StartAngle) / model.AngleDegreesPerPoint) + 1, points);
        // Four faces of points - 1 quads each, plus two more quads, at six indices per quad: for
        // 10 points this is 6 * (4 * 9 + 2) = 228.
        Assert.Equal(6 * (4 * (points - 1) + 2), mesh.triangles.Length);
        Assert.All(mesh.triangles, t => Assert.InRange(t, 0, vertices.Length - 1));

        // The middle point of each face's own ring copy: inner, outer, bottom and top.
        var normals = mesh.normals;
        int mid = points / 2;
        var radial = new Vector3(vertices[mid].x, 0f, vertices[mid].z).normalized;
        // Copies 0 and 2 are the inner and outer walls, so their normals point against and along
        // the radial direction. Copies 1 and 5 are the bottom and top, so their normals point down
        // and up. The 0.9 bound allows some tilt.
        Assert.True(Vector3.Dot(normals[0 * points + mid], radial) < -0.9f);
        Assert.True(Vector3.Dot(normals[2 * points + mid], radial) > 0.9f);
        Assert.True(normals[1 * points + mid].y < -0.9f);
        Assert.True(normals[5 * points + mid].y > 0.9f);
        Assert.Same(mesh, model.MeshCollider.sharedMesh);
        Assert.Empty(game.Errors);
    }

    [Theory]
    [InlineData("arcs", true, 2, false)]
    [InlineData("", false, 0, false)]
    [InlineData("nosuch", false, 0, true)]
    public void TheCohortNameMapsToItsIndexUnlessOverriddenAndAnUnknownNameGivesZeroWithAnError(string cohort, bool overrideIndex, int expected, bool error)
    {
        using var game = Game(cohort);
        var cohorts = BelvarenDalmevanCohortManager.Instance;
        // Set before StartLevel so that FinalCohortIndex is worked out with them.
        cohorts.ShouldOverrideCohortIndex = overrideIndex;
        cohorts.OverrideCohortIndexValue = 2;
        game.StartLevel();

        // Row one: the override gives index 2, which logs the Dummy SetupForLevelIndex line. Row
        // two: an empty name gives 0 with no error. Row three: an unknown name gives 0 and logs
        // the exact error text. No arcs stand in any row.
        Assert.Equal(expected, cohorts.FinalCohortIndex);
        Assert.Equal(error, game.Errors.Contains("EXO - BelvarenCohortManager - Invalid Cohort Name \"nosuch\", setting cohort index to 0"));
        Assert.Equal(expected == 2, game.Log.Contains("Dummy SetupForLevelIndex"));
        Assert.Empty(Arcs.ArcInstanceList);
    }
}
