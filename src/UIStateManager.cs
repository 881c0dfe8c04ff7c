/*
 * Switches between menu screens with a fade. SwitchScreen puts the current menu into Closing and
 * sets a timer to 2, and Update counts it down at fadeSpeed per second. From 2 to 1 the old panel
 * fades out, then it is Closed and the new one is set Opening; from 1 to 0 the new panel fades in
 * and ends Open. Menus are held in an array indexed by the UIMenus value.
 */
using UnityEngine;

public class UIStateManager : MonoSingleton<UIStateManager>
{
    public static bool Transitioning { get { return Instance.transitionTimer > 0; } }
    /// <summary>
    /// During a switch this reports the target menu, not the one still fading out.
    /// </summary>
    public static UIMenus CurrentMenu { get { return Instance.nextMenu != UIMenus.None ? Instance.nextMenu : Instance.currentMenu; } }

    /// <summary>
    /// Order must follow UIMenus, since GetMenu and GetPanel index by the enum value.
    /// </summary>
    [SerializeField]
    private MenuBase[] menuContainers;

    private float transitionTimer;
    private UIMenus currentMenu;
    private UIMenus nextMenu;
    [SerializeField]
    private float fadeSpeed = 2f;

    public static MenuBase GetMenu(UIMenus menu)
    {
        if (menu <= UIMenus.None || menu >= UIMenus.Count)
        {
            return null;
        }

        return Instance.menuContainers[(int)menu];
    }

    protected override void Awake()
    {
        base.Awake();

        for (int i = 0; i < menuContainers.Length; ++i)
        {
            menuContainers[i].SetScreenState(ScreenState.Closed);
        }

        currentMenu = UIMenus.None;
        nextMenu = UIMenus.None;

        // currentMenu is None here, so Update skips the fade-out and opens the game screen
        // straight away, fading it in.
        SwitchScreen(UIMenus.GameScreen);
    }

    private void Update()
    {
        if (nextMenu != UIMenus.None)
        {
            if (transitionTimer > 1)
            {
                transitionTimer -= (Time.deltaTime * fadeSpeed);

                MenuBase currentPanel = GetPanel(currentMenu);

                if (currentPanel != null)
                {
                    // Timer 2 to 1 maps to alpha 1 to 0.
                    currentPanel.SetPanelAlpha(transitionTimer - 1);
                }

                if (currentPanel == null || transitionTimer <= 1)
                {
                    // Clamping to 1 starts the fade-in from alpha 0 even when a frame overshoots.
                    transitionTimer = 1;

                    if (currentPanel != null)
                    {
                        currentPanel.SetScreenState(ScreenState.Closed);
                    }

                    currentMenu = nextMenu;

                    currentPanel = GetPanel(currentMenu);

                    if (currentPanel != null)
                    {
                        currentPanel.SetScreenState(ScreenState.Opening);
                    }
                }
            }
            else if (transitionTimer > 0)
            {
                transitionTimer -= (Time.deltaTime * fadeSpeed);

                MenuBase nextPanel = GetPanel(currentMenu);

                if (nextPanel != null)
                {
                    // Timer 1 to 0 maps to alpha 0 to 1; currentMenu already points at the new
                    // menu.
                    nextPanel.SetPanelAlpha(1 - transitionTimer);
                }

                if (nextPanel == null || transitionTimer <= 0)
                {
                    transitionTimer = 0;

                    nextMenu = UIMenus.None;

                    if (nextPanel != null)
                    {
                        nextPanel.SetScreenState(ScreenState.Open);
                    }
                }
            }
        }
    }

    private MenuBase GetPanel(UIMenus state)
    {
        if (state <= UIMenus.None || state >= UIMenus.Count)
        {
            return null;
        }

        return menuContainers[(int) state];
    }

    public static void SwitchScreen(UIMenus newState)
    {
        // Asking again for the pending screen, or for the current one when no switch is under way,
        // is ignored, which keeps a running fade from restarting.
        if (Instance.nextMenu == newState || (Instance.currentMenu == newState && Instance.nextMenu == UIMenus.None))
        {
            return;
        }

        MenuBase currentPanel = Instance.GetPanel(Instance.currentMenu);

        if (currentPanel != null)
        {
            currentPanel.SetScreenState(ScreenState.Closing);
        }

        Instance.nextMenu = newState;
        Instance.transitionTimer = 2;
    }
}
