/*
 * Controls the in-game screen: it starts the game music when that track isn't already playing,
 * flashes the death text once the screen has opened, and switches the tutorial component on or
 * off.
 */
using UnityEngine;

public class GameScreen : MenuBase
{
    public FadeInOut deathText;
    public Tutorial tutorial;

    protected override void ScreenOpening()
    {
        base.ScreenOpening();

        if (AudioController.GetCurrentMusic() == null || AudioController.GetCurrentMusic().audioID != "GameTrack")
        {
            AudioController.PlayMusic("GameTrack");
        }
    }

    protected override void ScreenOpened()
    {
        base.ScreenOpened();
        // Fades the death text in at once, then out again through FadeAfter with 3.
        deathText.Fade(true);
        deathText.FadeAfter(false, 3);
    }

    protected override void ScreenClosing()
    {
        base.ScreenClosing();
    }

    public void SetTutorial(bool enabled, GrappleMoon moon)
    {
        if (enabled)
        {
            tutorial.enabled = true;
            tutorial.BeginTutorial(moon);
        }
        else
        {
            tutorial.enabled = false;
        }
    }
}
