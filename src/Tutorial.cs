/*
 * Runs the first-play tutorial as a state machine in Update. BeginTutorial arms it when the
 * "tutorial" preference is 0 and supplies the moon, which Update needs. States then advance on the
 * moon's height and on taps, pausing the moon to show text or a looping hint animation. Short
 * input locks after some steps stop a tap from carrying into play. Reaching DoNothing, or the moon
 * dying, hides the UI, unlocks input and disables the component.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    private UILabel tutorialText;
    public UISprite textBack;

    private TutorialState tutorialState;
    private GrappleMoon moon;

    private CelestialBody firstPlanetTarget = null;

    private float loopTimer = 0;
    private int loops = 0;
    private float blockInputTimer;

    private float animIndex = 0;
    private int lastAnimIndex = 0;

    [SerializeField]
    private Texture2D animSheet1, animSheet2, animSheet3, animSheet4, animSheet5;

    [SerializeField]
    private UITexture animFrame;

    private Rect uvRect;
    /// <summary>
    /// The animation is 108 frames, 5 per row, spread across sheets of 25 frames each.
    /// </summary>
    int framesPerRow = 5;
    int totalFrames = 108;
    private float frameWidthNormalised = 0.17822266f;

    void Awake()
    {
        tutorialText = GetComponent<UILabel>();
        ShowText(false);
        tutorialState = TutorialState.DoNothing;


        // Sized to one frame; Update sets x and y for each frame.
        uvRect = default(Rect);
        uvRect.width = frameWidthNormalised;
        uvRect.height = frameWidthNormalised;
        animFrame.uvRect = uvRect;
        animFrame.mainTexture = animSheet1;
    }

    public void BeginTutorial(GrappleMoon moon)
    {
        if(PlayerPrefs.GetInt("tutorial", 0) == 0)
        {
            animFrame.enabled = true;
            tutorialState = TutorialState.Begin;
        }
        else
        {
            animFrame.enabled = false;
        }

        this.moon = moon;
    }

    void Update()
    {
        if (animFrame.enabled)
        {
            // Advances 30 frames per second and wraps back after 108.
            animIndex += Time.deltaTime * 30f;

            if (animIndex > lastAnimIndex)
            {
                if (animIndex > totalFrames)
                {
                    animIndex -= totalFrames;
                }

                // Crossing frames 25, 50, 75 and 100 switches to the next sheet, and a wrap, where
                // the index falls below the last frame, returns to the first sheet.
                if (animIndex > 100f && lastAnimIndex < 100)
                {
                    animFrame.mainTexture = animSheet5;
                }

                if (animIndex > 75f && lastAnimIndex < 75)
                {
                    animFrame.mainTexture = animSheet4;
                }
                else if (animIndex > 50f && lastAnimIndex < 50)
                {
                    animFrame.mainTexture = animSheet3;
                }
                else if (animIndex > 25f && lastAnimIndex < 25)
                {
                    animFrame.mainTexture = animSheet2;
                }
                else if (animIndex < lastAnimIndex)
                {
                    animFrame.mainTexture = animSheet1;
                }

                lastAnimIndex = (int)animIndex;

                // Frame within a sheet is index % 25, with column % 5 and row / 5. Rows count down
                // from the top of the UV space. Example: frame 37 gives 12, column 2, row 2, so x
                // = 2w and y = 1 - 3w.
                uvRect.x = (lastAnimIndex % 25 % framesPerRow) * frameWidthNormalised;
                uvRect.y = 1f - ((lastAnimIndex % 25 / framesPerRow) * frameWidthNormalised) - frameWidthNormalised;
                animFrame.uvRect = uvRect;
            }
        }


        // While the lock timer runs, the lock is reapplied each frame and the moon is unlocked
        // once it expires. States do not advance meanwhile.
        if (blockInputTimer > 0)
        {
            blockInputTimer -= Time.deltaTime;

            if (blockInputTimer >= 0)
                LockInput();
            else
            {
                moon.InputLocked = false;
            }

            return;
        }

        if (tutorialState == TutorialState.DoNothing || moon.Dying || moon.Dead)
        {
            ShowText(false);
            enabled = false;
            moon.InputLocked = false;
            animFrame.enabled = false;
            textBack.enabled = false;
            return;
        }

        switch(tutorialState)
        {
            case TutorialState.Begin:
                {
                    // Waits until the moon passes 40, then pauses with no text and shows the hint
                    // animation.
                    if(moon.transform.position.y > 40)
                    {
                        tutorialState = TutorialState.InitialMessage;
                        PauseMoon(string.Empty);
                        animFrame.enabled = true;
                        textBack.enabled = true;
                        SetInputLock(0.5f);
                    }
                    break;
                }
            case TutorialState.InitialMessage:
                {
                    // A tap here ends the tutorial straight away.
                    if(InputManager.GetInputState() == InputState.Pressed)
                    {
                        tutorialState = TutorialState.TutorialFinished;
                        UnpauseMoon();
                        SetInputLock(0.25f);

                        //FX
                        AudioController.Play("ui button");

                        animFrame.enabled = false;
                        textBack.enabled = false;
                    }
                    break;
                }
            case TutorialState.MovingAgain:
                {
                    if(moon.transform.position.y > 140)
                    {
                        tutorialState = TutorialState.BeginLoop;
                        PauseMoon("Tap and hold to loop around objects. Let's do 2 full rotations.");
                    }
                    break;
                }
            // The first press records the grapple target and resets counting. A press after a
            // release re-attaches to that same planet and keeps the loops already counted.
            case TutorialState.BeginLoop:
            case TutorialState.LoopReleased:
                {
                    if(InputManager.GetInputState() == InputState.Pressed)
                    {
                        UnpauseMoon();

                        if (tutorialState == TutorialState.BeginLoop)
                        {
                            firstPlanetTarget = moon.GetGrappleTarget();
                            loopTimer = 0;
                            loops = 0;
                            tutorialState = TutorialState.FirstLoop;
                        }
                        else
                        {
                            moon.SetGrappleTarget(firstPlanetTarget);
                            tutorialState = TutorialState.LoopBackOn;
                        }
                    }
                    break;
                }
            case TutorialState.FirstLoop:
            case TutorialState.LoopBackOn:
                {
                    // Letting go mid-loop pauses the moon with a warning and goes to LoopReleased.
                    if(InputManager.GetInputState() == InputState.Released)
                    {
                        tutorialState = TutorialState.LoopReleased;
                        PauseMoon("Don't let go too early. Remember to hold.");
                    }
                    else
                    {
                        loopTimer += Time.deltaTime;

                        if(moon.LockedInOrbit)
                        {
                            if(firstPlanetTarget == null)
                            {
                                firstPlanetTarget = moon.GetGrappleTarget();
                            }

                            // A loop counts when the moon is left of the planet and within 0.5 of
                            // its height, at least 0.125 s after the last count, so one pass is
                            // not counted twice; two loops finish.
                            if(loopTimer > 0.125f)
                            {
                                if(moon.transform.position.x < firstPlanetTarget.transform.position.x)
                                {
                                    if(Mathf.Abs(moon.transform.position.y - firstPlanetTarget.transform.position.y) < 0.5f)
                                    {
                                        loops++;
                                        loopTimer = 0;

                                        if (loops >= 2)
                                        {
                                            PauseMoon("When you release, you will continue to travel forward. Don't crash, have fun!");
                                            tutorialState = TutorialState.LoopFinished;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    break;
                }
            case TutorialState.LoopFinished:
                {
                    if(InputManager.GetInputState() == InputState.Pressed)
                    {
                        tutorialState = TutorialState.TutorialFinished;
                        UnpauseMoon();
                        moon.TutorialStraightShot();
                        SetInputLock(0.25f);
                    }
                    break;
                }
            case TutorialState.TutorialFinished:
                {
                    // Clears the level's tutorial flag; the next Update sees DoNothing and tears
                    // the tutorial down.
                    LevelManager.TutorialMode = false;
                    tutorialState = TutorialState.DoNothing;
                    break;
                }


        }
    }

    private void PauseMoon(string text)
    {
        moon.Pause(true);
        moon.InputLocked = true;

        // An empty string pauses without showing any text.
        if (text != string.Empty)
        {
            ShowText(true);
            tutorialText.text = text;
        }

        // Planet rotation stops while paused, and UnpauseMoon restores it to 1.
        CelestialBody.RotationScale = 0;
    }

    private void UnpauseMoon()
    {
        moon.Pause(false);
        moon.InputLocked = false;
        ShowText(false);

        CelestialBody.RotationScale = 1;
    }

    private void SetInputLock(float duration)
    {
        blockInputTimer = duration;
        LockInput();
    }

    private void LockInput()
    {
        // Cancels any input in progress before locking, so a held press does not continue.
        moon.CancelInput();
        moon.InputLocked = true;
    }

    private void ShowText(bool show)
    {
        tutorialText.enabled = show;
        textBack.enabled = show;
    }
}
