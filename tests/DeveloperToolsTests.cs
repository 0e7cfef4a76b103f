/*
 * Plays the developer panel, analytics bridge, editor context menus, example section and small
 * components through TestGame command scripts, then checks the rules beneath them directly: field
 * validation, hold timing, hue sorting, PNG export, movers, wall triangulation and timed
 * destruction. Some tests reach into live objects, calling OnSelect and OnDeselect on fields,
 * swapping event listeners by reflection and decoding the exported PNG with ReadPng. Tests that
 * read or reorder gradients reload CustomGradientData through FreshGradients first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Developer options, analytics, editor tools and small components (J12, J16, J17, J18), then their rules.</summary>
public class DeveloperToolsTests
{
    static DeveloperOptionsManager Dev => DeveloperOptionsManager.Instance;

    /// <summary>
    /// Unloading the cached asset drops edits made to it in memory, so the next Load gives the
    /// asset's own gradients; menu commands then act on that same instance, as the hue test reads
    /// its list after them.
    /// </summary>
    static CustomGradientData FreshGradients()
    {
        Resources.UnloadAsset(Resources.Load("CustomGradientData"));
        return Resources.Load<CustomGradientData>("CustomGradientData");
    }

    /// <summary>
    /// The colour at the gradient's start, as six hex digits without alpha.
    /// </summary>
    static string StartHex(Gradient g) => ColorUtility.ToHtmlStringRGB(g.Evaluate(0f));

    [Fact]
    public void J12_HoldingTheButtonOpensThePanelWhoseControlsChangeWhatTheyName()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        // The hold must be unbroken: 300 frames and a release leave the panel shut even after 400
        // more frames, while 610 held frames open it.
        game.Run("hold DevHoldButton", "frames 300", "unhold DevHoldButton", "frames 400");
        Assert.False(Dev.IsActive);

        game.Run("hold DevHoldButton", "frames 610", "unhold DevHoldButton");
        Assert.True(Dev.IsActive);
        Assert.True(Dev.Canvas.enabled);

        game.Run("toggle DevSculptOnlyToggle on", "toggle DevTrianglesToggle off", "toggle DevScoreToggle off", "toggle DevNoDeathToggle on",
            "slide DevCameraSizeSlider 6", "slide DevCameraHeightSlider 15");
        Assert.Equal("SculptOnly", TestGame.Get<MeshRenderer>("Clay").sharedMaterial.name);
        Assert.False(Scene.Find("Background").activeSelf);
        Assert.False(Scene.Find("GameplayScore").activeSelf);
        Assert.True(game.Scene.GameplayManager.OverridePreventLose);
        Assert.Equal(6f, game.Scene.Camera.orthographicSize);
        Assert.Equal(1.5f, Scene.Find("CameraRoot").transform.position.y, 3);

        // Level 3 typed into the field gives CurrentLevelIndex 2, so the field counts levels from
        // 1; the size reset returns the camera to 4.
        game.Run("click DevCameraSizeReset", "type DevTargetLevelField 3", "click DevJumpToLevelButton", "frames 3");
        Assert.Equal(4f, game.Scene.Camera.orthographicSize);
        Assert.Equal(2, game.Scene.GameplayManager.CurrentLevelIndex);
        game.Run("click DevResetProgressButton", "frames 3");
        Assert.Equal(0, game.Scene.GameplayManager.CurrentLevelIndex);

        game.Run("click DevCloseButton");
        Assert.False(Dev.Canvas.enabled);
        Assert.False(game.Scene.GameplayManager.UseEntireScreehAsIgnoreArea);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void J16_TheAnalyticsBridgeHearsSessionStartLevelStartWinAndLoss()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.Run("frames 2");
        var bridge = TestGame.Get<PotteryToGameAnalyticsBridge>("PotteryToGameAnalyticsBridge");
        Assert.Same(TestGame.Get<GameAnalyticsBridge>("GameAnalyticsBridge"), bridge.GameAnalyticsBridge);
        var calls = new List<string>();
        // Each of the bridge's listeners is wrapped so the call is noted before it goes on to GameAnalyticsBridge.
        foreach (var name in new[] { "OnSessionStart", "OnGameStart", "OnGameWon", "OnGameOver" })
        {
            var ev = typeof(GameplayManager).GetField(name).GetValue(game.Scene.GameplayManager);
            // _listeners is the event's private list, read by reflection; entries are replaced in
            // place, so their order and the other listeners stay as they were and calls records
            // events in firing order.
            var listeners = (IList)ev.GetType().GetField("_listeners", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ev);
            for (int i = 0; i < listeners.Count; i++)
            {
                if (!(((Delegate)listeners[i]).Target is PotteryToGameAnalyticsBridge)) continue;
                // OnSessionStart's listener takes no argument; the others take the level index,
                // written after the event name.
                if (listeners[i] is Action plain) listeners[i] = (Action)(() => { calls.Add(name); plain(); });
                else { var withLevel = (Action<int>)listeners[i]; listeners[i] = (Action<int>)(l => { calls.Add(name + " " + l); withLevel(l); }); }
            }
        }

        game.Run("click PlayButton", "frames 3");
        game.CarveAll();
        // The win on level 0 moves play to level 1, so the forced game over is reported for level
        // 1; OnSessionStart is recorded although two frames ran before the wrapping, so it fires
        // later.
        game.Run("click ContinueButton", "frames 3", "menu GameplayManager Game Over", "frames 30");

        Assert.Equal(new[] { "OnSessionStart", "OnGameStart 0", "OnGameWon 0", "OnGameStart 1", "OnGameOver 1" }, calls);
    }

    [Fact]
    public void J17_EditorContextMenusReachTheirMethodsAndThePreviewGridIsLaidOut()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        FreshGradients();
        game.StartLevel();
        var output = game.Run("menu GameStateGameplay GoToExecuting", "menu GameStateGameplay GoToWaitingForInput",
            "menu GameplayManager Test Set Random Scale", "menu GameplayManager Debug Set New Lives",
            "menu ColorRuntimeManager Start Blinking", "menu GameplayUI Reset Floaing Text Keys", "menu TapPositionTracker ClearPP",
            "menu BelvarenDalmevanAdsManager Test Show Rate Box", "menu DeveloperOptionsManager Activate",
            "menu DeveloperOptionsManager SetSculptMode", "menu DeveloperOptionsManager Deactivate",
            "menu ExampleSection Load", "menu CubesInCircle GenerateCubes", "menu CubesInCircle ClearCubes",
            "menu CustomGradientData Sort Gradients By Highest Hue", "menu CustomGradientData Preview Gradients In Scene");

        // A command naming a context menu that cannot be found would put this text in the output.
        Assert.DoesNotContain("no context menu", output);
        Assert.Equal(2, game.Scene.GameplayManager.CurrentLives);
        Assert.Contains("RateBox: shown", game.Log);
        Assert.False(Dev.IsActive);
        Assert.Equal("SculptOnly", TestGame.Get<MeshRenderer>("Clay").sharedMaterial.name);
        // ClearCubes ran after GenerateCubes, so the generated cubes are gone.
        Assert.Null(Scene.Find("Cube1"));

        // Two by two at spacing 1.5, the first gradient top left; the camera frames the grid.
        var cells = CustomGradientLRDisplay.Instance.GetComponentsInChildren<LineRenderer>();
        // The grid is centred on the origin, so each cell sits half a spacing, 0.75, off both
        // axes; orthographicSize 1.5 is half the two-cell height of 3, and 7B1FA2 is the first
        // start colour after the Highest Hue sort.
        Assert.Equal(new[] { new Vector3(-0.75f, 0.75f, 0f), new Vector3(0.75f, 0.75f, 0f), new Vector3(-0.75f, -0.75f, 0f), new Vector3(0.75f, -0.75f, 0f) },
            cells.Select(c => c.transform.position));
        Assert.Equal("7B1FA2", StartHex(cells[0].colorGradient));
        Assert.Equal(1.5f, game.Scene.Camera.orthographicSize);
        Assert.Equal(Color.black, game.Scene.Camera.backgroundColor);
        Assert.Equal(CameraClearFlags.SolidColor, game.Scene.Camera.clearFlags);

        // The preview unloads its asset after reading it; the next preview reloads it, prefab and all.
        game.Run("menu CustomGradientData Clear Preview");
        Assert.Null(Scene.Find("CustomGradientLRDisplay"));
        game.Run("menu CustomGradientData Preview Gradients In Scene");
        // One line renderer child for each of the reloaded asset's four gradients.
        Assert.Equal(4, CustomGradientLRDisplay.Instance.transform.childCount);
    }

    [Fact]
    public void J18_TheExampleSectionAndTheGamesSmallComponentsWork()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.Run("frames 2", "menu ExampleSection Load", "frames 60", "key UpArrow", "click LookAtButton");
        var wheel = TestGame.Get<Rigidbody>("Wheel");
        // UpArrow gives the wheel negative x angular velocity and a positive _MotionAmount on its
        // material; four DownArrow presses later turn the spin to positive x.
        Assert.True(wheel.angularVelocity.x < -1f);
        Assert.True(TestGame.Get<MeshRenderer>("Wheel").material.GetFloat("_MotionAmount") > 0f);
        Assert.InRange(Scene.Find("RotatorPhysics").transform.eulerAngles.y, 80f, 100f);
        var looker = Scene.Find("Looker").transform;
        // After LookAtButton, the Looker's forward axis points at MoverBounce within 3 degrees.
        Assert.True(Vector3.Angle(looker.forward, Scene.Find("MoverBounce").transform.position - looker.position) < 3f);
        game.Run("key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "frames 2");
        Assert.True(wheel.angularVelocity.x > 0f);

        game.StartLevel();
        var pan = TestGame.Get<MeshRenderer>("BackgroundTriangles").sharedMaterial.mainTextureOffset.x;
        game.CarveAll();
        // The background texture's horizontal offset grows while the level is carved, so the
        // background pans.
        Assert.True(TestGame.Get<MeshRenderer>("BackgroundTriangles").sharedMaterial.mainTextureOffset.x > pan);
        Assert.NotEqual(0f, Scene.Find("PotteryWheel").transform.eulerAngles.y);
        Assert.Contains(game.Run("show").Split('\n'), l => l.Contains("FloatingWordPrefab(Clone)"));
        // During the win one object is registered with the gameplay manager; going back to the
        // menu clears the list and the celebration object.
        Assert.Single(game.Scene.GameplayManager.GameplayRegisteredObjects);

        game.Run("click ContinueButton", "frames 3", "click PauseButton", "click PauseMenuButton", "frames 1");
        Assert.Empty(game.Scene.GameplayManager.GameplayRegisteredObjects);
        Assert.Null(Scene.Find("WinCelebrationPrefab(Clone)"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheHoldIsTimedInRealTimeAndFocusLossEndsIt()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        game.Run("click PauseButton");
        // Paused, the time scale is 0, yet the panel opens between 590 and 610 held frames, so the
        // hold is measured in unscaled time.
        Assert.Equal(0f, Time.timeScale);
        game.Run("hold DevHoldButton", "frames 590");
        Assert.False(Dev.IsActive);
        game.Run("frames 20", "unhold DevHoldButton");
        Assert.True(Dev.IsActive);

        game.Run("click DevCloseButton", "hold DevHoldButton", "frames 300");
        // Losing focus ends the hold: 300 frames before and 400 after exceed the 610 that open the
        // panel, yet it stays shut.
        Engine.Broadcast("OnApplicationFocus", false);
        game.Run("frames 400");
        Assert.False(Dev.IsActive);
    }

    [Fact]
    public void TheColourFieldAcceptsHexAndTurnsRedOnBadTextThenRevertsOnLeaving()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        game.Run("toggle DevOverrideBGToggle on", "type DevBGTopColor 00FF00");
        var field = TestGame.Get<ColorInputField>("DevBGTopColor");
        Assert.Equal(Color.green, field.CurrentColor);
        Assert.Equal(Color.green, field.ImageToColor.color);
        Assert.Equal(Color.green, ColorRuntimeManager.Instance.OverrideTopBGColor);
        Assert.Equal(field.OkColor, field.InputFieldBGImage.color);

        // Non-hex text and a colour name such as red are both rejected: the field turns NotOkColor
        // while the override keeps green, and deselecting restores the last accepted text.
        foreach (var bad in new[] { "ZZZ", "red" })
        {
            field.OnSelect(new BaseEventData(null));
            field.InputField.text = bad;
            Assert.Equal(field.NotOkColor, field.InputFieldBGImage.color);
            Assert.Equal(Color.green, ColorRuntimeManager.Instance.OverrideTopBGColor);
            field.OnDeselect(new BaseEventData(null));
            Assert.Equal("00FF00", field.InputField.text);
            Assert.Equal(field.OkColor, field.InputFieldBGImage.color);
        }
    }

    [Fact]
    public void TheLevelFieldAcceptsOnlyNumbersInRangeAndRevertsTheRestOnLeaving()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        var field = TestGame.Get<IntInputField>("DevTargetLevelField");
        game.Run("type DevTargetLevelField 100");
        Assert.Equal(100, Dev.DebugNextLevel);
        game.Run("type DevTargetLevelField 3");
        Assert.Equal(3, Dev.DebugNextLevel);
        Assert.Equal("3", field.TextToPreview.text);

        // Levels 1 to 100 are accepted; 0, 101 and empty text are rejected, keeping 3 and
        // reverting the text on deselect.
        foreach (var bad in new[] { "0", "101", "" })
        {
            field.OnSelect(new BaseEventData(null));
            field.InputField.text = bad;
            Assert.Equal(field.NotOkColor, field.InputFieldBGImage.color);
            Assert.Equal(3, field.CurrentNumber);
            field.OnDeselect(new BaseEventData(null));
            Assert.Equal("3", field.InputField.text);
            Assert.Equal(field.OkColor, field.InputFieldBGImage.color);
            Assert.Equal(3, Dev.DebugNextLevel);
        }
    }

    [Fact]
    public void TheSavedPngHoldsTheStackedGradientsAndACancelledPanelSavesNothing()
    {
        var dir = Path.Combine(Path.GetTempPath(), "pottery-png-" + Guid.NewGuid());
        Directory.CreateDirectory(dir);
        using var game = new TestGame();
        FreshGradients();
        // With POTTERY_EDITOR_SAVE_DIR unset the save is cancelled and logged; the finally block
        // unsets it again, so later saves are cancelled too.
        game.Run("menu CustomGradientData Save Gradients As Texture");
        Assert.Contains("Saving texture cancelled", game.Log);
        try
        {
            Environment.SetEnvironmentVariable("POTTERY_EDITOR_SAVE_DIR", dir);
            game.Run("menu CustomGradientData Save Gradients As Texture");
        }
        finally { Environment.SetEnvironmentVariable("POTTERY_EDITOR_SAVE_DIR", null); }

        var (width, height, pixel) = ReadPng(File.ReadAllBytes(Path.Combine(dir, "GradientTexture.png")));
        Directory.Delete(dir, true);
        // Each gradient takes 32 rows and 8 black rows separate them: 4 × 32 + 3 × 8 = 152 = 4 ×
        // 40 - 8 rows, each 512 pixels wide.
        Assert.Equal((512, 4 * 40 - 8), (width, height));
        // Image rows run top down: the last gradient is on top, the first at the bottom, black padding between.
        Assert.Equal(("7B1FA2", "E91E63"), (pixel(0, 0), pixel(511, 31)));
        Assert.Equal(("000000", "000000"), (pixel(0, 32), pixel(511, 39)));
        Assert.Equal(("E53935", "FF9800"), (pixel(0, height - 1), pixel(511, height - 32)));
    }

    static (int, int, Func<int, int, string>) ReadPng(byte[] png)
    {
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
        int Int(int at) => (png[at] << 24) | (png[at + 1] << 16) | (png[at + 2] << 8) | png[at + 3];
        // IHDR is the first chunk: 8 signature bytes, then 4 of length and 4 of type, put width
        // and height at bytes 16 and 20.
        int width = Int(16), height = Int(20);
        var data = new MemoryStream();
        // Every chunk carries 12 bytes beside its data (length, type and CRC), which sets the
        // loop's step; the IDAT data are joined and inflated.
        for (int at = 8; at < png.Length; at += 12 + Int(at))
            if (System.Text.Encoding.ASCII.GetString(png, at + 4, 4) == "IDAT") data.Write(png, at + 8, Int(at));
        data.Position = 0;
        var raw = new MemoryStream();
        new ZLibStream(data, CompressionMode.Decompress).CopyTo(raw);
        var bytes = raw.ToArray();
        // Each inflated row is a filter byte and then 4 bytes per pixel, read as RGB with no
        // filter undone, which fits EncodeToPNG's filter 0; with width 512 a row is 2049 bytes, so
        // pixel(1, 1) starts at 2049 + 1 + 4 = 2054.
        return (width, height, (x, y) => BitConverter.ToString(bytes, y * (width * 4 + 1) + 1 + x * 4, 3).Replace("-", ""));
    }

    [Fact]
    public void HueToolsSortByTheLowerEndHueAndReverseTowardsIt()
    {
        using var game = new TestGame();
        var data = FreshGradients();
        // Reversing first leaves the sort something to reorder.
        data.Gradients.Reverse();
        game.Run("menu CustomGradientData Sort Gradients By Lowest Hue");
        Assert.Equal(new[] { "E53935", "FDD835", "00BCD4", "7B1FA2" }, data.Gradients.Select(StartHex));
        game.Run("menu CustomGradientData Sort Gradients By Highest Hue");
        Assert.Equal(new[] { "7B1FA2", "00BCD4", "FDD835", "E53935" }, data.Gradients.Select(StartHex));

        // Reversed, each starts at its higher hue and scores -1 - its lower hue, which turns the order round.
        game.Run("menu CustomGradientData Reverse Gradients To Higher Hue", "menu CustomGradientData Sort Gradients By Lowest Hue");
        // Scores of -1 minus the lower hue sort ascending in descending lower hue, so the
        // gradients keep the Highest Hue order, now starting at their other ends.
        Assert.Equal(new[] { "E91E63", "1E3A8A", "43A047", "FF9800" }, data.Gradients.Select(StartHex));
        game.Run("menu CustomGradientData Reverse Gradients To Lower Hue");
        Assert.Equal(new[] { "7B1FA2", "00BCD4", "FDD835", "E53935" }, data.Gradients.Select(StartHex));

        // Twenty-four gradients, each key shared by six, sort both ways.
        data.Gradients.AddRange(Enumerable.Range(0, 20).Select(i => data.Gradients[i % 4].Clone()));
        game.Run("menu CustomGradientData Sort Gradients By Highest Hue");
        var hues = data.Gradients.Select(CustomGradientUtilities.LowestGradientHue).ToList();
        // Copies tie on their key, so only the order of the hues is checked, not which copy comes
        // first.
        Assert.Equal(hues.OrderByDescending(h => h), hues);
        game.Run("menu CustomGradientData Sort Gradients By Lowest Hue");
        hues = data.Gradients.Select(CustomGradientUtilities.LowestGradientHue).ToList();
        Assert.Equal(hues.OrderBy(h => h), hues);
        // Reloading drops the 24 gradients and the reversals, so later tests see the stored asset.
        FreshGradients();
    }

    [Fact]
    public void TheBounceMoverTurnsAtBothEndsAndTheCurveMoverStaysBetweenThem()
    {
        using var game = new TestGame();
        game.Run("menu ExampleSection Load");
        var bounce = TestGame.Get<ObjectMoverPhysics>("MoverBounce");
        var curve = Scene.Find("MoverCurve").transform;
        var bounceY = new List<float>();
        var curveY = new List<float>();
        var turns = 0;
        for (int i = 0; i < 300; i++)
        {
            float direction = bounce.CurrentDirection;
            game.Run("frames 1");
            if (bounce.CurrentDirection != direction) turns++;
            bounceY.Add(bounce.transform.position.y);
            curveY.Add(curve.position.y);
        }
        // The bounce mover reaches exactly 0 and 2 and turns at least four times, while the curve
        // mover only comes within 0.05 of those ends in 300 frames.
        Assert.Equal((0f, 2f), (bounceY.Min(), bounceY.Max()));
        Assert.True(turns >= 4);
        Assert.InRange(curveY.Min(), 0f, 0.05f);
        Assert.InRange(curveY.Max(), 1.95f, 2f);
    }

    [Fact]
    public void TheWallOutlineIsTriangulatedWithoutAMissingTriangle()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        var mesh = TestGame.Get<MeshFilter>("Wall").sharedMesh;
        var v = mesh.vertices;
        var t = mesh.triangles;
        // Triangulating a simple outline of n vertices without adding points gives n - 2
        // triangles.
        Assert.Equal(v.Length - 2, t.Length / 3);
        float outline = 0f, covered = 0f;
        // The shoelace sum is twice the outline's signed area and each cross product's z is twice
        // a triangle's area, so the two compare directly; for the unit square the sum is 2 and its
        // two triangles give 1 each.
        for (int i = 0; i < v.Length; i++) outline += v[i].x * v[(i + 1) % v.Length].y - v[(i + 1) % v.Length].x * v[i].y;
        for (int i = 0; i < t.Length; i += 3)
            covered += Mathf.Abs(Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).z);
        Assert.Equal(Mathf.Abs(outline), covered, 2);

        // The next setup's wall replaces this one, which is destroyed.
        game.Run("click PauseButton", "click PauseMenuButton", "frames 1");
        game.StartLevel();
        // The destroyed mesh compares equal to null through the engine's object equality, though
        // the reference is still held.
        Assert.True(mesh == null);
        Assert.NotNull(TestGame.Get<MeshFilter>("Wall").sharedMesh);

        // An outline closed by repeating its first point runs out of ears early and keeps the winding of a plain one.
        Assert.Equal(Windings(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) }).Distinct(),
            Windings(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1), new Vector2(0, 0) }).Distinct());
    }

    static IEnumerable<float> Windings(Vector2[] p)
    {
        var t = new TriangulatorWiki(p).Triangulate();
        for (int i = 0; i < t.Length; i += 3)
            yield return Mathf.Sign(Vector3.Cross((Vector3)p[t[i + 1]] - p[t[i]], (Vector3)p[t[i + 2]] - p[t[i]]).z);
    }

    [Fact]
    public void DestroyTimedDestroysItsObjectAfterItsTime()
    {
        using var game = new TestGame();
        var timed = new GameObject("Timed").AddComponent<DestroyTimed>();
        game.Run("frames 55");
        // After 55 frames the object remains and after 65 it is gone, so its lifetime ends between
        // them; the destroyed component then compares equal to null.
        Assert.NotNull(Scene.Find("Timed"));
        game.Run("frames 10");
        Assert.Null(Scene.Find("Timed"));
        Assert.True(timed == null);
    }
}
