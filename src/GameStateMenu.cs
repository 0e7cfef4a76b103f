/*
 * Menu state that sets the frame rate and loads the saved volume into the slider only on entry
 * with no previous state, and saves the volume on exit.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStateMenu : State
{
    public Slider VolumeSlider;

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);


        // A null previous state means no state came before this one.
        if (lastState == null)
        {
            Application.targetFrameRate = 60;
            AudioManager.Instance.LoadVolume();
            VolumeSlider.value = AudioManager.Instance.SliderVolume;
        }

        // Set on every menu entry, not only the first.
        GameLogic.Instance.GetState<GameStateSetup>().AutoGoToGameplay = true;
    }
    public override void OnStateUpdate(float t)
    {
        base.OnStateUpdate(t);
    }
    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
        AudioManager.Instance.SaveVolume();
    }


}
