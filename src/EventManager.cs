/*
 * Turns game events into GameAnalytics design and resource events, plus one AppsFlyer event.
 * Design event ids join enum names and values with colons, so renaming an enum member changes the
 * id that is sent.
 */
using System.Collections.Generic;

/// <summary>
/// Hands the game's events to the analytics SDKs (GameAnalytics, AppsFlyer).
/// </summary>
public static class EventManager
{
    public enum GAEventType
    {
        ScrMainMenu_PlayGame,
        ScrLevelStart_Start,
        MissionSystem_drawn,
        MissionSystem_done,
        MissionSystem_fail,
        MissionSystem_skip,
        MissionSystem_collect_WithLevelUp
    }

    public enum EventType
    {
        level_start,
        LEVEL_START_FUNNEL_X
    }

    public enum ResourceItemType
    {
        mission
    }

    public enum ResourceItemID
    {
        mission_complete,
        chest_bonus
    }

    public static void TrackGAEvent(GAEventType type)
    {
        GameAnalytics.NewDesignEvent(type.ToString());
    }

    public static void TrackGAEvent(GAEventType type, string label)
    {
        // E.g. ScrLevelStart_Start with label Meadow is sent as ScrLevelStart_Start:Meadow.
        GameAnalytics.NewDesignEvent(type + ":" + label);
    }

    public static void TrackGAEvent(GAEventType type, MissionsManager.MissionType missionType, int triggerValue, int levelID)
    {
        // Four parts: event, mission type name, trigger value and level ID, e.g.
        // MissionSystem_done:<type>:10:2.
        GameAnalytics.NewDesignEvent(type + ":" + missionType + ":" + triggerValue + ":" + levelID);
    }

    public static void TrackEvent(EventType type, string label, int value)
    {
        // The value is appended as its decimal text, e.g. level_start:Desert:3.
        GameAnalytics.NewDesignEvent(type + ":" + label + ":" + value);
    }

    public static void LogResourcessEvent(GACurrencyDef currency, GAResourceFlowType flowType, ResourceItemType itemType, ResourceItemID itemID, int amount)
    {
        // The argument order differs from this method's own: flow type, currency name, amount,
        // item type name, item id name.
        GameAnalytics.NewResourceEvent(flowType, currency.ToString(), amount, itemType.ToString(), itemID.ToString());
    }

    public static void LogAppsFlyerPlayerLevelEvent()
    {
        // Event name and level value are fixed; the callers decide when to send it.
        AppsFlyer.TrackRichEvent("player_level_3", new Dictionary<string, string> { { "level", "3" } });
    }
}
