/*
 * Sends player events to Exponea.Track, each as a fixed event name with a property dictionary. The
 * enums supply the allowed values, and most are put into the dictionaries as enum values rather
 * than text. Callers reach the one scene instance through Instance, and startLevelParameters holds
 * state that is kept for a level start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands the game's player events to the Exponea SDK.
/// </summary>
public class ExponeaManager : MonoBehaviour
{
    public enum GameStateParameters
    {
        user_level
    }

    public enum MissionActionType
    {
        receive,
        complete,
        collect,
        fail,
        skip
    }

    public enum RewardName
    {
        diamonds
    }

    public enum RewardCauseType
    {
        mission_collect,
        chest_open
    }

    public enum CauseOfResourcesSpend
    {
        ball_store,
        hat_store
    }

    public enum TypeOfResourcesSpend
    {
        diamonds
    }

    public class StartLevelParameters
    {
        public enum StartCause
        {
            menu
        }

        public StartCause startCause;
    }

    /// <summary>
    /// Created with the field, so startCause begins as menu, the enum's first and only value.
    /// </summary>
    public StartLevelParameters startLevelParameters = new StartLevelParameters();

    private static ExponeaManager instance = null;

    /// <summary>
    /// The found object is cached; while none exists in the scene this returns null and searches
    /// again on the next call.
    /// </summary>
    public static ExponeaManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ExponeaManager)) as ExponeaManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void TrackMissionEvent(string missionType, string description, int triggerValue, string levelName, int reward, MissionActionType action)
    {
        // Six properties per mission event; action is the enum value itself, so what the SDK
        // records for it is up to the SDK.
        Exponea.Track("mission", new Dictionary<string, object>
        {
            { "mission_type", missionType },
            { "description", description },
            { "trigger_value", triggerValue },
            { "level_name", levelName },
            { "reward", reward },
            { "action", action }
        });
    }

    public void TrackRewardEvent(RewardName rewardName, RewardCauseType cause, int amount)
    {
        // The reward name and cause go in as enum values and the amount as an int.
        Exponea.Track("reward", new Dictionary<string, object> { { "name", rewardName }, { "cause", cause }, { "amount", amount } });
    }

    public void TrackVirtualPaymentEvent(string itemName, CauseOfResourcesSpend cause, int price, TypeOfResourcesSpend currency)
    {
        // Records a purchase made with game currency: the item, the reason for spending, the price
        // and the currency type.
        Exponea.Track("virtual_payment", new Dictionary<string, object> { { "item", itemName }, { "cause", cause }, { "price", price }, { "currency", currency } });
    }

    public void UpdateGameState(GameStateParameters parameter, int value)
    {
        // The property key is the enum name, e.g. user_level with 7 gives { user_level: 7 }.
        Exponea.Track("game_state", new Dictionary<string, object> { { parameter.ToString(), value } });
    }
}
