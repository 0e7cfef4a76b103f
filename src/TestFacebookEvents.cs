using UnityEngine;
using UnityEngine.UI;
#if FACEBOOK_ENABLED
using Facebook.Unity;
#endif
 #if EXO_FB
using Exodrifter.FacebookUnityInstantGames;
using FBGames = Exodrifter.FacebookUnityInstantGames.FBGames;
using Payload = Exodrifter.FacebookUnityInstantGames.Payload;
#endif
public class TestFacebookEvents : MonoBehaviour {
    public Text LevelText;
    public Slider LevelSlider;

    public void ChangeLevel(float value) {
        LevelText.text = Mathf.RoundToInt(value).ToString();
    }

    public void LogAchievedLevel() {
        int value = Mathf.RoundToInt(LevelSlider.value);
        LogAchievedLevelEvent(value, "" + value);
    }

    public void LogAchievedLevelEvent(int valueToSum, string level) {
#if EXO_FB
        var p = new Payload();
        p.Add("Current Level", level);
        FBGames.instance.LogEvent(AppEventName.AchievedLevel, valueToSum, p);
#endif
    }


   
    public void LogTutorialCompleted() {
        Debug.LogError("EXO_FB not added to debug symbols");
#if EXO_FB
        FBGames.instance.LogEvent(AppEventName.CompletedTutorial);
#endif
    }


}
