/// <summary>
/// A menu starts out as neither closed nor closing, so UIStateManager's first close takes effect.
/// </summary>
public enum ScreenState
{
    Opening,
    Open,
    Closing,
    Closed
}
