using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One mission on the missions board or the game over board.
/// </summary>
public class MissionFrame : MonoBehaviour
{
    public int missionIndex;
    public Text descriptionText;
    public Text progressText;
    public GameObject doneObj;
    public GameObject collectedObj;

    public void UpdateView(MissionsManager.ActiveMission mission)
    {
        descriptionText.text = mission.GetTranslatedDescription();
        progressText.text = mission.GetMissionProgressString();
        doneObj.SetActive(mission.isDone);
        collectedObj.SetActive(mission.isCollected);
    }

    /// <summary>
    /// Skips this mission after a rewarded video.
    /// </summary>
    public void SkipButton()
    {
        MissionsManager.Instance.missionToUnlockByVideoAd = missionIndex;
        PluginsBinding.Instance.ShowVideo(PluginsBinding.BonusType.unlockMission, 0.01f);
    }
}
