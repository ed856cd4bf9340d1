// Stand-in for the phone's ad and shop bridge: it logs what the game asked and grants nothing,
// so no ad gives a reward and every purchase answers unpaid.
using System.Collections.Generic;

public static class BridgeCallMethod
{
    // What the game asked, for the start to show.
    public static List<string> asked = new List<string>();

    public static void showDeadAd() => asked.Add("showDeadAd: no ad");

    public static void ShowExperience(int level) => asked.Add("ShowExperience(" + level + "): no reward");

    public static void WatchVideoReplay(int tag) => asked.Add("WatchVideoReplay(" + tag + "): no reward");

    public static void ShopObject(int tag) => asked.Add("ShopObject(" + tag + "): unpaid");
}
