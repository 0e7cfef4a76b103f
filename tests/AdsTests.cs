/*
 * Plays the ads and second-chance paths through TestGame command scripts and checks them by the
 * lines the game logs, the static Const switches and counts taken on the ads manager's events. The
 * nested Server serves a temporary switches file through SwitchServer and sets POTTERY_SERVER_HOST
 * while it lives, and WaitForInit runs frames until the answer has been handled. Const fields are
 * static, so tests that assert them set them first.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The ads (J13) and the second chance (J3) played through the scene, then the rules they rest on.</summary>
public class AdsTests
{
    /// <summary>The switching-state server stand-in on a free port, serving a scratch switches file.</summary>
    sealed class Server : IDisposable
    {
        readonly string _file = Path.GetTempFileName();
        readonly SwitchServer _server;

        public Server(string switches)
        {
            Write(switches);
            // A listener on port 0 is given a free port by the system; it is stopped at once so
            // SwitchServer can bind that number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new SwitchServer(port, _file);
            // Dispose clears this variable again, so a later TestGame in the same process no
            // longer reaches this closed server.
            Environment.SetEnvironmentVariable("POTTERY_SERVER_HOST", "127.0.0.1:" + port);
        }

        /// <summary>
        /// SwitchServer reads the file on each request, so rewriting it changes the answer for the
        /// next game started.
        /// </summary>
        public void Write(string switches) => File.WriteAllText(_file, switches);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("POTTERY_SERVER_HOST", null);
            _server.Dispose();
            File.Delete(_file);
        }
    }

    /// <summary>
    /// For example Switches("1043", "1", "1", "0") gives
    /// {"gameid":"1043","status":"1","data":{"1002":{"status":"1"},"1011":{"status":"1"},"1014":{"status":"0"}}}.
    /// </summary>
    static string Switches(string gameid, string s1002, string s1011, string s1014) =>
        "{\"gameid\":\"" + gameid + "\",\"status\":\"1\",\"data\":{\"1002\":{\"status\":\"" + s1002 +
        "\"},\"1011\":{\"status\":\"" + s1011 + "\"},\"1014\":{\"status\":\"" + s1014 + "\"}}}";

    /// <summary>Runs frames until the server's answer (or its failure) has led to the init message.</summary>
    static void WaitForInit(TestGame game)
    {
        // The server answers on its own thread, so each short sleep gives it time between frames;
        // after 20 seconds the loop stops silently and the test's assertions report the failure.
        var until = DateTime.UtcNow.AddSeconds(20);
        while (!game.Log.Any(l => l.Contains("checkInit")) && DateTime.UtcNow < until)
        {
            Thread.Sleep(5);
            game.Run("frames 1");
        }
    }

    [Fact]
    public void FetchedSwitchesReachConstAndInitAndAWinShowsAnInterstitialBeforeTheNextLevel()
    {
        using var server = new Server(Switches("1043", "1", "1", "0"));
        // Each switch starts opposite to what the served answer should leave, so the assertions
        // after WaitForInit pass only if the answer was applied.
        Const.adShow = Const.permanent_banner = Const.forceToExit = false;
        Const.autoVedio = true;
        using var game = new TestGame(TestGame.TutorialDone);
        WaitForInit(game);
        Assert.True(Const.adShow && Const.permanent_banner && Const.forceToExit);
        Assert.False(Const.autoVedio);
        Assert.Contains("Native: {\"cmd\":\"2\",\"exit\":\"1\"}", game.Log);

        game.StartLevel();
        game.CarveAll();
        Assert.Contains("Native: {\"cmd\":\"7\"}", game.Log);
        Assert.Contains("=============={\"cmd\":\"9\",\"flag\":\"1\"}", game.Log);
        int interstitials = 0;
        // Listening only after the win counts just the interstitial of the Continue click.
        BelvarenDalmevanAdsManager.Instance.OnInterstitialCompleteEvent.AddListener(() => interstitials++);
        var shown = game.Run("click ContinueButton", "frames 3", "show");
        Assert.Equal(1, interstitials);
        Assert.Contains("state GameStateGameplay", shown);
        Assert.Equal(1, game.Scene.GameplayManager.CurrentLevelIndex);

        game.Run("menu BelvarenDalmevanAdsManager Test Show Rate Box");
        Assert.Contains("RateBox: shown", game.Log);
        game.Run("key Escape");
        Assert.True(game.Host.Quit);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void SecondChancePlaysTheVideoAndRestartsTheLevelWithTheScoreWhileContinueShowsAnInterstitial()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        game.Run("press 560 900", "frames 30", "release");
        // The first carve runs with the level's own allowance; with the allowance then at zero,
        // the three following 30-frame carves end in GameStateGameOver.
        game.Scene.GameplayManager.AllowedCarveTimeWithoutTakingLife = 0f;
        for (int i = 0; i < 3; i++) game.Run("press 560 900", "frames 30", "release", "frames 5");
        Assert.Contains("state GameStateGameOver", game.Run("show"));
        Assert.Single(game.Log, "Native: {\"cmd\":\"7\"}");
        var button = Scene.Find("SecondChanceButton").GetComponent<Button>();
        // Switching the button off and running one frame shows that in game over the game makes it
        // interactable again.
        button.interactable = false;
        game.Run("frames 1");
        Assert.True(button.interactable);

        int score = game.Scene.ScoreManager.CurrentScore;
        Assert.True(score > 0);
        var shown = game.Run("click SecondChanceButton", "frames 3", "show");
        Assert.Contains("Native: {\"cmd\":\"6\"}", game.Log);
        Assert.Contains("=============={\"cmd\":\"8\",\"flag\":\"1\"}", game.Log);
        Assert.Contains("state GameStateGameplay", shown);
        Assert.Equal(0, game.Scene.GameplayManager.CurrentLevelIndex);
        Assert.Equal(3, game.Scene.GameplayManager.CurrentLives);
        Assert.Equal(score, game.Scene.ScoreManager.CurrentScore);

        // With lives at zero, two frames run before the game-over continue button is clicked; that
        // path shows one interstitial and restarts play with the score at 0.
        game.Scene.GameplayManager.SetNewLives(0);
        int interstitials = 0;
        BelvarenDalmevanAdsManager.Instance.OnInterstitialCompleteEvent.AddListener(() => interstitials++);
        shown = game.Run("frames 2", "click GameOverContinueButton", "frames 3", "show");
        Assert.Equal(1, interstitials);
        Assert.Contains("state GameStateGameplay", shown);
        Assert.Equal(0, game.Scene.ScoreManager.CurrentScore);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheRewardCallbackWaitsForCmd8WithFlag1FiresOnceAndOutsideGameOverOnlyLogsAnError()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.Run("frames 2");
        Assert.Contains(game.Log, l => l.StartsWith("Native: {\"cmd\":\"2\""));
        var ads = AdsManagerInfo.Instance;
        int rewards = 0;
        BelvarenDalmevanAdsManager.Instance.OnRewardVideoCompletedEvent.AddListener(ok => rewards++);

        BelvarenDalmevanAdsManager.Instance.ShowRewardVideo();
        // None of these three messages carries cmd 8 with flag 1 and none gives a reward; the
        // reward comes on the next frame, and the later cmd 8 flag 1 message adds none.
        ads.ReceiveJavaMessage("{\"flag\":\"1\"}");
        ads.ReceiveJavaMessage("{\"cmd\":\"8\",\"flag\":\"0\"}");
        ads.ReceiveJavaMessage("{\"cmd\":\"8\"}");
        Assert.Equal(0, rewards);
        game.Run("frames 1");
        Assert.Equal(1, rewards);
        ads.ReceiveJavaMessage("{\"cmd\":\"8\",\"flag\":\"1\"}");
        Assert.Equal(1, rewards);

        // The reward arrives while the game is in the menu, so the callback only logs this error
        // and the state stays GameStateMenu.
        Assert.Equal(new[] { "EXO - OnRewardVideo Callback - Game not in state GameStateGameOver" }, game.Errors);
        Assert.Contains("state GameStateMenu", game.Run("show"));
    }

    [Fact]
    public void AnAnswerWithoutDataOrWithAStatusOtherThan1LeavesTheSwitchesAsTheyWere()
    {
        // An answer with status "1" but no data object leaves the preset switches unchanged.
        using var server = new Server("{\"gameid\":\"1043\",\"status\":\"1\"}");
        Const.adShow = false;
        Const.forceToExit = Const.permanent_banner = true;
        using (var game = new TestGame())
        {
            WaitForInit(game);
            Assert.True(Const.adShow && Const.forceToExit && Const.permanent_banner);
            Assert.Contains("Native: {\"cmd\":\"2\",\"exit\":\"1\"}", game.Log);
        }

        // SwitchServer sends this file only to a request whose gameid is 1044 and otherwise
        // answers status "0"; adShow then stays false.
        server.Write(Switches("1044", "0", "0", "0"));
        Const.adShow = false;
        using (var game = new TestGame())
        {
            WaitForInit(game);
            Assert.False(Const.adShow);
            Assert.True(Const.forceToExit && Const.permanent_banner);
            Assert.Contains("Native: {\"cmd\":\"2\",\"exit\":\"1\"}", game.Log);
        }
    }
}
