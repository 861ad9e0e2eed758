// Stand-in for the publisher's ad plugin: it is ready at once and remembers the game state it is
// told. A rewarded video blocks touches, plays for a few seconds of game time, then unblocks them
// and reports the video watched. No ad is shown.
using System;
using UnityEngine;

public enum PMGameState
{
    main_menu,
    store
}

public static class PluginManager
{
    public static event Action EnableAllTouchesEvent;
    public static event Action DisableAllTouchesEvent;

    public static bool IsPluginManagerReady
    {
        get { return true; }
    }

    public static PMGameState GameState { get; private set; }

    public static void SetGameState(PMGameState state)
    {
        GameState = state;
        Debug.Log("[PluginManager] game state " + state);
    }

    public static void ShowRewardedVideo(Action<bool> onVideoFinished)
    {
        Debug.Log("[PluginManager] rewarded video started");
        if (DisableAllTouchesEvent != null)
            DisableAllTouchesEvent();
        new GameObject("RewardedVideo").AddComponent<RewardedVideo>().onFinished = onVideoFinished;
    }

    class RewardedVideo : MonoBehaviour
    {
        public Action<bool> onFinished;
        float playedTime;

        void Update()
        {
            playedTime += Time.deltaTime;
            if (playedTime < 3f)
                return;

            Destroy(gameObject);
            Debug.Log("[PluginManager] rewarded video watched");
            if (EnableAllTouchesEvent != null)
                EnableAllTouchesEvent();
            onFinished(true);
        }
    }
}
