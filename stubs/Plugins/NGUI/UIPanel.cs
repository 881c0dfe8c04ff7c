// Stand-in for the NGUI plug-in: the panel that holds widgets, with the list of enabled panels.
// Not the plug-in; enough for the game's scripts to run.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    /// <summary>
    /// The enabled panels.
    /// </summary>
    public static List<UIPanel> list = new List<UIPanel>();

    public float alpha = 1f;

    /// <summary>
    /// The widgets under this panel, inactive ones too, looked up afresh on each read.
    /// </summary>
    public List<UIWidget> widgets
    {
        get { return new List<UIWidget>(GetComponentsInChildren<UIWidget>(true)); }
    }

    /// <summary>
    /// Layout is not rebuilt here, so there is nothing to recalculate.
    /// </summary>
    public void ResetAndUpdateAnchors()
    {
    }

    private void OnEnable()
    {
        if (!list.Contains(this))
        {
            list.Add(this);
        }
    }

    private void OnDisable()
    {
        list.Remove(this);
    }
}
