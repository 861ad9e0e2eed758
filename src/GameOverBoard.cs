using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The board shown after a level: the level just played and its saved progress.
/// </summary>
public class GameOverBoard : MonoBehaviour
{
    public Text levelNameText;
    public Text progressText;

    public void UpdateBoard()
    {
        int levelID = GameManager.Instance.currentLevelID;

        levelNameText.text = LevelManager.Instance.GetTranslatedLevelName(levelID);
        progressText.text = GameDataManager.Instance.GetLevelProgress(levelID) + "%";
    }
}
