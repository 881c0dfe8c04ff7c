// Stand-in support shared by the plug-in stand-ins (no plug-in's own): answers from the platform come on a
// later frame, and the host sees and answers the one open dialog. Not a plug-in; enough for the game's scripts to run.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the host (the example or a test) uses to see and answer the dialog a stand-in opened.
/// </summary>
public static class PluginHost
{
    private static PluginDialog dialog = null;
    private static List<PluginLater> pending = new List<PluginLater>();
    private static PluginFrameRunner runner = null;

    /// <summary>
    /// The open dialog as "Title: message [Yes/No]", or null when none is open.
    /// </summary>
    public static string OpenDialog
    {
        get { return dialog == null ? null : dialog.text; }
    }

    /// <summary>
    /// The open dialog's buttons; empty when none is open.
    /// </summary>
    public static string[] OpenDialogButtons
    {
        get { return dialog == null ? new string[0] : (string[])dialog.buttons.Clone(); }
    }

    /// <summary>
    /// Taps the button with this text on the open dialog; false if no dialog is open or it has no such button.
    /// </summary>
    public static bool Answer(string button)
    {
        if (dialog == null || Array.IndexOf(dialog.buttons, button) < 0)
        {
            return false;
        }

        PluginDialog answered = dialog;
        dialog = null;
        if (answered.onAnswer != null)
        {
            answered.onAnswer(button);
        }
        return true;
    }

    /// <summary>
    /// Dismisses the open dialog without a button (the back key); false if no dialog is open.
    /// </summary>
    public static bool CancelDialog()
    {
        if (dialog == null)
        {
            return false;
        }

        PluginDialog cancelled = dialog;
        dialog = null;
        if (cancelled.onCancel != null)
        {
            cancelled.onCancel();
        }
        return true;
    }

    /// <summary>
    /// Opens a dialog, replacing any open one, and prints it as one line after the tag.
    /// </summary>
    internal static void ShowDialog(string tag, string title, string message, string[] buttons, Action<string> onAnswer, Action onCancel)
    {
        dialog = new PluginDialog();
        dialog.text = title + ": " + message + " [" + string.Join("/", buttons) + "]";
        dialog.buttons = buttons;
        dialog.onAnswer = onAnswer;
        dialog.onCancel = onCancel;
        Debug.Log(tag + " " + dialog.text.Replace("\n", " "));
    }

    /// <summary>
    /// Runs the action on the next frame, never inside the call that asked for it.
    /// </summary>
    internal static void Later(Action action)
    {
        // A runner destroyed with its scene is replaced; queued answers stay, and any stamped with a frame
        // from before a reset become due on the next frame.
        if (runner == null)
        {
            GameObject holder = new GameObject("PluginHost");
            holder.hideFlags = HideFlags.HideInHierarchy;
            runner = holder.AddComponent<PluginFrameRunner>();
            foreach (PluginLater queued in pending)
            {
                queued.frame = Math.Min(queued.frame, Time.frameCount);
            }
        }

        PluginLater later = new PluginLater();
        later.frame = Time.frameCount;
        later.action = action;
        pending.Add(later);
    }

    /// <summary>
    /// Runs, in order, the actions queued on an earlier frame; one that throws leaves the rest for the next frame.
    /// </summary>
    internal static void RunDue()
    {
        while (pending.Count > 0 && pending[0].frame < Time.frameCount)
        {
            Action action = pending[0].action;
            pending.RemoveAt(0);
            action();
        }
    }
}

internal sealed class PluginDialog
{
    public string text;
    public string[] buttons;
    public Action<string> onAnswer;
    public Action onCancel;
}

internal sealed class PluginLater
{
    public int frame;
    public Action action;
}

/// <summary>
/// Lives on a hidden object and runs the queued answers each frame.
/// </summary>
internal sealed class PluginFrameRunner : MonoBehaviour
{
    private void Update()
    {
        PluginHost.RunDue();
    }
}
