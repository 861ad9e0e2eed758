/*
 * Asks the plugin manager for a rewarded video and hands the requested bonus to MissionsManager
 * only when the callback reports that the video was watched. The lambda captures the bonus type,
 * so the callback gives the bonus asked for in this call.
 */
using UnityEngine;

/// <summary>
/// The game's side of the publisher's ad plugin: rewarded videos and the bonus each one gives.
/// </summary>
public class PluginsBinding : MonoBehaviour
{
    public enum BonusType
    {
        addDiamonds,
        unlockMission
    }

    public bool galmelorDebug;

    private static PluginsBinding instance = null;

    public static PluginsBinding Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(PluginsBinding)) as PluginsBinding;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void ShowVideo(BonusType bonusType, float f)
    {
        PluginManager.ShowRewardedVideo(watched =>
        {
            // A video that is not watched gives nothing.
            if (watched)
                GiveBonus(bonusType);
        });
    }

    private void GiveBonus(BonusType bonusType)
    {
        switch (bonusType)
        {
            case BonusType.addDiamonds:
                MissionsManager.Instance.AddDiamondsForVideo();
                break;
            // MissionFrame.SkipButton sets missionToUnlockByVideoAd before asking for the video,
            // so MissionsManager knows which mission to unlock.
            case BonusType.unlockMission:
                MissionsManager.Instance.UnlockMissionByVideoAd();
                break;
        }
    }
}
