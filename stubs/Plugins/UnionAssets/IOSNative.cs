// Stand-in for the UnionAssets iOS Native plug-in: a message pop-up the host answers, the Game Center
// player and a store whose restore finds nothing. Not the plug-in; enough for the game's scripts to run.
using System;
using UnityEngine;

public class ISN_Result
{
    public ISN_Result(bool succeeded)
    {
        IsSucceeded = succeeded;
    }

    public bool IsSucceeded { get; private set; }
}

public static class IOSNativePopUpManager
{
    /// <summary>
    /// Opens a message with one button, "Ok".
    /// </summary>
    public static void showMessage(string title, string message)
    {
        PluginHost.ShowDialog("[Alert]", title, message, new string[] { "Ok" }, null, null);
    }
}

public class GameCenterPlayer
{
    internal GameCenterPlayer(string playerId, string alias)
    {
        this.playerId = playerId;
        this.alias = alias;
    }

    public string playerId { get; private set; }
    public string alias { get; private set; }
}

public static class GameCenterManager
{
    private static GameCenterPlayer localPlayer = new GameCenterPlayer("stand-in-player", "Player");

    public static GameCenterPlayer player
    {
        get { return localPlayer; }
    }
}

public class IOSInAppPurchaseManager
{
    private static IOSInAppPurchaseManager shared = new IOSInAppPurchaseManager();

    private IOSInAppPurchaseManager()
    {
    }

    public static IOSInAppPurchaseManager instance
    {
        get { return shared; }
    }

    /// <summary>
    /// Nothing is owned in this stand-in, so nothing is restored.
    /// </summary>
    public void restorePurchases()
    {
        Debug.Log("[Store] restore purchases: nothing to restore");
    }
}
