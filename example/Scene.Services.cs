// The scene's service objects: localization, Cscript's labels, the tap tracker, ads, cohorts and
// analytics, with the buttons that reach them.
using UnityEngine;

public partial class Scene
{
    /// <summary>
    /// Every panel and tutorial step found by name here is created in Build before Build calls this
    /// method.
    /// </summary>
    partial void BuildServices(Transform managers, Transform gameOverPanel)
    {
        var localization = Add<LocalizationRuntimeManager>("LocalizationRuntimeManager", managers);
        // The language buttons call the localization manager directly, with no state change.
        Button("NextLanguageButton", Find("MenuPanel").transform, localization.SetNextLanguage);
        Button("PrevLanguageButton", Find("MenuPanel").transform, localization.SetPrevLanguage);

        // Cscript gets its labels from every panel; most are new labels made here, while
        // HoldToCarve and NewRecordWon already exist and are found by name.
        var labels = Add<Cscript>("Cscript", Canvas);
        var menu = Find("MenuPanel").transform;
        var gameplay = Find("GameplayPanel").transform;
        var won = Find("LevelWonPanel").transform;
        var tutorial = Find("TutorialPanel").transform;
        labels.gameTil = Label("TitleText", menu);
        labels.volTxt = Label("VolumeText", menu);
        labels.LevelTxtPrefix = Label("LevelWordText", gameplay);
        labels.HoldToText = Find("HoldToCarve").GetComponent<UnityEngine.UI.Text>();
        labels.TextGameOver = Label("GameOverText", gameOverPanel);
        labels.Notquiteright = Label("NotQuiteRightText", gameOverPanel);
        labels.Retry = Label("RetryText", gameOverPanel);
        labels.ToPostOver = Label("TapToContinueText", won);
        labels.levelPas = Label("LevelCompleteText", won);
        labels.newTxt = Find("NewRecordWon").GetComponent<UnityEngine.UI.Text>();
        labels.LevelTxt = Label("LevelWordWonText", won);
        labels.step1 = Label("Step1Text", Find("TutorialStep1").transform);
        labels.step2 = Label("Step2Text", Find("TutorialStep2").transform);
        // TutorialStep2 holds two labels, step2 and step21.
        labels.step21 = Label("Step21Text", Find("TutorialStep2").transform);
        labels.step3 = Label("Step3Text", Find("TutorialStep3").transform);
        labels.step4 = Label("Step4Text", Find("TutorialStep4").transform);
        labels.step5 = Label("Step5Text", Find("TutorialStep5").transform);

        Add<TapPositionTracker>("TapPositionTracker", managers);

        var ads = Add<AdsManagerInfo>("AdsManagerInfo", managers);
        var belvarenAds = Add<BelvarenDalmevanAdsManager>("BelvarenDalmevanAdsManager", managers);
        // The second chance root sits under the game over panel; its button calls the ads
        // manager's reward video, and its label goes to Cscript.
        belvarenAds.RewardVideoButtonRoot = Go("SecondChance", gameOverPanel);
        belvarenAds.RewardVideoButton = Button("SecondChanceButton", belvarenAds.RewardVideoButtonRoot.transform, belvarenAds.ShowRewardVideo);
        labels.scnedTxt = Label("SecondChanceText", belvarenAds.RewardVideoButton.transform);
        // This is the GameOverContinueButton that BuildPresentation later finds by name to attach
        // its localized label.
        Button("GameOverContinueButton", gameOverPanel, belvarenAds.SetShowInterstitialAndGoToPostOver);

        // The cohort manager is left empty here; BuildObstacles finds it by name and fills its
        // lists, so this method has to run first.
        Add<BelvarenDalmevanCohortManager>("BelvarenDalmevanCohortManager", managers);

        var analytics = Add<GameAnalyticsBridge>("GameAnalyticsBridge", managers);
        // The pottery bridge gets the analytics bridge made on the line before.
        Add<PotteryToGameAnalyticsBridge>("PotteryToGameAnalyticsBridge", managers).GameAnalyticsBridge = analytics;
    }
}
