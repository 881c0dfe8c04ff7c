// Stand-in for the Prime31 Flurry Android plug-in: analytics events are printed, one line each, not sent.
// Not the plug-in; enough for the game's scripts to run.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
    /// <summary>
    /// Starts the analytics session; the two switches are taken and ignored.
    /// </summary>
    public static void onStartSession(string apiKey, bool firstSwitch, bool secondSwitch)
    {
        Debug.Log("[Flurry] session started");
    }

    public static void logEvent(string eventName)
    {
        Print(eventName, null, false);
    }

    public static void logEvent(string eventName, bool isTimed)
    {
        Print(eventName, null, isTimed);
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters)
    {
        Print(eventName, parameters, false);
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        Print(eventName, parameters, isTimed);
    }

    public static void endTimedEvent(string eventName)
    {
        Debug.Log("[Flurry] end " + eventName);
    }

    private static void Print(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        string line = "[Flurry] event " + eventName;
        if (isTimed)
        {
            line += " (timed)";
        }
        if (parameters != null)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
            line += " {" + string.Join(", ", pairs) + "}";
        }
        Debug.Log(line);
    }
}
