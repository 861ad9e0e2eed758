using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The missions board: the four missions, the diamonds, the player level and the chest.
/// </summary>
public class MissionsBoardController : MonoBehaviour
{
    public MissionFrame[] missionFrames;
    public MissionFrame[] gameOverMissionFrames;

    public Transform openChestParticlesTransform;
    public GameObject chestObj;

    public Text diamondsText;
    public Text playerLevelText;
    public GameObject uncollectedCountObj;
    public Text uncollectedCountText;

    public GameObject notificationObj;
    public Text notificationText;
    public float notificationTime = 3f;

    public int Diamonds
    {
        get { return GameDataManager.GetInt(GameDataManager.PrefsType.diamonds, 0); }
        set
        {
            GameDataManager.SetInt(GameDataManager.PrefsType.diamonds, value);
            diamondsText.text = value.ToString("N0");
        }
    }

    /// <summary>
    /// updateIcons: also the missions icons, as when the board is shown.
    /// </summary>
    public void UpdateBoard(bool updateIcons)
    {
        MissionsManager missionsManager = MissionsManager.Instance;

        for (int i = 0; i < missionFrames.Length; i++)
        {
            missionFrames[i].UpdateView(missionsManager.currentActiveMissions[i]);
            gameOverMissionFrames[i].UpdateView(missionsManager.currentActiveMissions[i]);
        }

        diamondsText.text = Diamonds.ToString("N0");
        playerLevelText.text = missionsManager.PlayerLevel.ToString();

        if (updateIcons)
            UpdateMissionsIcons();
    }

    /// <summary>
    /// The count of uncollected missions, and the chest when one waits.
    /// </summary>
    public void UpdateMissionsIcons()
    {
        int uncollected = MissionsManager.Instance.UncollectedMissionsCount;

        uncollectedCountText.text = uncollected.ToString();
        uncollectedCountObj.SetActive(uncollected > 0);
        chestObj.SetActive(MissionsManager.Instance.WaitingForOpenChest);
    }

    public void ShowGameplayNotification(MissionsManager.ActiveMission mission)
    {
        notificationText.text = mission.GetTranslatedDescription();
        notificationObj.SetActive(true);

        StopAllCoroutines();
        StartCoroutine(HideNotificationCor());
    }

    private IEnumerator HideNotificationCor()
    {
        yield return new WaitForSeconds(notificationTime);

        notificationObj.SetActive(false);
    }

    /// <summary>
    /// Saves how many mission sets were drawn, for the next change of the set.
    /// </summary>
    public void IncrementMissionChangeIntervalIndex()
    {
        GameDataManager.SetInt(GameDataManager.PrefsType.missionChangeIntervalIndex, GameDataManager.GetInt(GameDataManager.PrefsType.missionChangeIntervalIndex, 0) + 1);
    }

    /// <summary>
    /// Saves when the mission set was last saved, for the next change of the set.
    /// </summary>
    public void SaveTimePrefs()
    {
        GameDataManager.SetString(GameDataManager.PrefsType.missionChangeTime, System.DateTime.UtcNow.ToString("o"));
    }

    public void UnlockMissionByVideoAd()
    {
        UpdateBoard(false);
    }

    public void ChestButton()
    {
        if (MissionsManager.Instance.WaitingForOpenChest)
        {
            MissionsManager.Instance.CollectRewardForChest();
            MissionsManager.Instance.WaitingForOpenChest = false;
            UpdateMissionsIcons();
        }
    }
}
