// Stand-in for the NGUI plug-in: buttons, which remember the state they were set to (colours are not drawn).
// Not the plug-in; enough for the game's scripts to run.
using System;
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

    private State current = State.Normal;

    /// <summary>
    /// The state last set.
    /// </summary>
    public State state
    {
        get { return current; }
    }

    public void SetState(State state, bool immediate)
    {
        current = state;
    }
}

public class UIButton : UIButtonColor
{
}
