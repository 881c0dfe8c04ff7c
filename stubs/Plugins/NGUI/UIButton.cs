// Stand-in for the NGUI plug-in: buttons; their state colours are not drawn.
// Not the plug-in; enough for the game's scripts to run.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled
    }

    public void SetState(State state, bool immediate)
    {
    }
}

public class UIButton : UIButtonColor
{
}
