// Stand-in for the NGUI plug-in: the frame-rate counter. Not the plug-in; enough for the game's scripts to run.
using System;
using UnityEngine;

public static class NGUIfps
{
    /// <summary>
    /// Frames per second from the engine's frame time; 0 before any frame.
    /// </summary>
    public static float FPS
    {
        get { return Time.deltaTime > 0f ? 1f / Time.deltaTime : 0f; }
    }
}
