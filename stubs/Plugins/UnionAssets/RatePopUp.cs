// Stand-in for the UnionAssets native rate prompt: an open dialog with Rate, Remind and No that the host
// answers; Rate opens the store page. Not the plug-in; enough for the game's scripts to run.
using System;
using UnityEngine;

namespace UnionAssets.FLE
{
    public static class RatePopUp
    {
        /// <summary>
        /// Shows the prompt; the answer goes to onClose as a CEvent whose data is "Rate", "Remind" or "No".
        /// Dismissing it without an answer reports nothing.
        /// </summary>
        public static void Show(string title, string message, string url, DataEventHandlerFunction onClose)
        {
            Action<string> answered = button =>
            {
                if (button == "Rate")
                {
                    Application.OpenURL(url);
                }
                if (onClose != null)
                {
                    onClose(new CEvent(button));
                }
            };
            PluginHost.ShowDialog("[Rate]", title, message, new string[] { "Rate", "Remind", "No" }, answered, null);
        }
    }
}
