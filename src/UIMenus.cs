/// <summary>
/// Indexes UIStateManager's menuContainers, so the screens keep this order there.
/// </summary>
public enum UIMenus
{
    None = -1,
    MainMenu,
    GameScreen,
    EndLevelScreen,
    Settings,
    Count
}
