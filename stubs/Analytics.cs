// Stand-in for the analytics SDKs behind the game's EventManager and ExponeaManager (GameAnalytics,
// AppsFlyer, Exponea): each event handed to them is written to the log as one line with its name
// and values. Nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GAResourceFlowType
{
    Undefined = 0,
    Source = 1,
    Sink = 2
}

public static class GameAnalytics
{
    public static void NewDesignEvent(string eventId)
    {
        Debug.Log("[GameAnalytics] design " + eventId);
    }

    public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
    {
        Debug.Log("[GameAnalytics] resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
    }
}

public static class AppsFlyer
{
    public static void TrackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("[AppsFlyer] " + eventName + " " + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)));
    }
}

public static class Exponea
{
    public static void Track(string eventType, Dictionary<string, object> properties)
    {
        Debug.Log("[Exponea] " + eventType + " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)));
    }
}
