// Stand-in for the NGUI plug-in: the UI camera's input switches and the list of enabled UI cameras.
// Not the plug-in; enough for the game's scripts to run.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>
    /// The enabled UI cameras.
    /// </summary>
    public static List<UICamera> list = new List<UICamera>();

    public bool useMouse = true;
    public bool useTouch = true;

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
