/*
 * Base for every menu screen: it moves a screen through Opening, Open, Closing and Closed, driven
 * by SetScreenState calls from the screen manager. Opening activates the panel at alpha 0 and
 * resets its tweens and buttons, Open shows it at full alpha and turns UI input on, Closing keeps
 * it visible with input off, and Closed hides and deactivates it. Init runs lazily on the first
 * opening unless it was run earlier.
 */
using UnityEngine;

public class MenuBase : MonoBehaviour
{
    public ScreenState State { get; private set; }
    protected UIPanel panel { get; private set; }

    private bool initialised;

    private UICamera uiCamera;
    private UITweener[] tweens;
    private UIButton[] buttons;

    protected virtual void Awake()
    {
        panel = GetComponent<UIPanel>();
    }

    public virtual void Init()
    {
        initialised = true;
    }

    public virtual void OnDestroy()
    {

    }

    public virtual void Update()
    {

    }

    protected virtual void ScreenOpening()
    {
        // Each state method returns early when the screen is already in, or moving into, that
        // state, so repeated calls do nothing.
        if (State == ScreenState.Open || State == ScreenState.Opening)
        {
            return;
        }

        if (!initialised)
        {
            Init();
        }

        enabled = true;
        // Starts invisible; the screen manager raises the alpha during the fade-in.
        panel.alpha = 0;
        panel.enabled = true;
        panel.gameObject.SetActive(true);

        State = ScreenState.Opening;

        ResetTweens();
    }

    protected virtual void ScreenOpened()
    {
        if (State == ScreenState.Open)
        {
            return;
        }

        panel.alpha = 1;
        panel.enabled = true;
        SetActive(true);

        State = ScreenState.Open;
    }

    protected virtual void ScreenClosing()
    {
        if (State == ScreenState.Closed || State == ScreenState.Closing)
        {
            return;
        }

        panel.alpha = 1;
        panel.enabled = true;
        SetActive(false);

        State = ScreenState.Closing;
    }

    protected virtual void ScreenClosed()
    {
        if (State == ScreenState.Closed)
        {
            return;
        }

        ResetTweens();
        panel.alpha = 0;
        panel.enabled = false;
        panel.gameObject.SetActive(false);

        State = ScreenState.Closed;
    }

    public void SetScreenState(ScreenState newState)
    {
        switch (newState)
        {
            case ScreenState.Opening:
                ScreenOpening();
                break;

            case ScreenState.Open:
                ScreenOpened();
                break;

            case ScreenState.Closing:
                ScreenClosing();
                break;

            case ScreenState.Closed:
                ScreenClosed();
                break;
        }
    }

    /// <summary>
    /// Input is switched on the UICamera above this menu, so it affects all menus under that
    /// camera, not just this one.
    /// </summary>
    private void SetActive(bool active)
    {
        if (uiCamera == null)
        {
            uiCamera = GetComponentInParent<UICamera>();
        }

        uiCamera.useMouse = active;
        uiCamera.useTouch = active;
    }

    public void SetPanelAlpha(float alpha)
    {
        panel.alpha = alpha;
    }

    public void SetInput(bool enabled)
    {
        SetActive(enabled);
    }

    public void DisableInput()
    {
        SetInput(false);
    }

    protected void ResetTweens()
    {
        if (tweens == null)
        {
            // Collected once, including inactive children; tweens and buttons added later aren't
            // picked up.
            tweens = GetComponentsInChildren<UITweener>(true);
        }

        for (int i = 0; i < tweens.Length; ++i)
        {
            tweens[i].ResetToBeginning();    
        }

        if (buttons == null)
        {
            buttons = GetComponentsInChildren<UIButton>(true);
        }

        for (int i = 0; i < buttons.Length; ++i)
        {
            // Puts every button back to its normal look at once, clearing hover or pressed states
            // left from the last opening.
            buttons[i].SetState(UIButtonColor.State.Normal, true);
        }
    }

    public void PlayPositive()
    {
        AudioController.Play("ui button");
    }

    public void PlayNegative()
    {
        AudioController.Play("ui back");
    }

    public void PlayError()
    {
        AudioController.Play("ui error");
    }

    public void PlayWhoosh()
    {
        AudioController.Play("ui swoosh");
    }
}
