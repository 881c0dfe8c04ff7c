// Stand-in for the NGUI plug-in: tweens, of which only the reset to the start is kept (no animation).
// Not the plug-in; enough for the game's scripts to run.
using System;
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public virtual void ResetToBeginning()
    {
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    /// <summary>
    /// Puts the widget or panel on this object back to the start alpha.
    /// </summary>
    public override void ResetToBeginning()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = from;
            return;
        }

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.alpha = from;
        }
    }
}
