/*
 * Reads and writes the game's saved values in PlayerPrefs, either under a PrefsType member's name
 * or under a per-level key made by adding the level's prefsSuffix from LevelManager to a fixed
 * stem. The static methods need no object, while the per-level reads are instance methods reached
 * through Instance, which finds the scene's object on first use, caches it and gives null when
 * there is none. Every per-level read defaults to 0, so a level with nothing saved has zero
 * progress and combo and is locked unless it is first on the list.
 */
using UnityEngine;

/// <summary>
/// Saved data over PlayerPrefs. Per-level values are saved by the gameplay and only read here.
/// </summary>
public class GameDataManager : MonoBehaviour
{
    /// <summary>
    /// The member names are the saved keys through ToString, so renaming a member makes values
    /// saved under the old name unreadable.
    /// </summary>
    public enum PrefsType
    {
        playerLevel,
        exp,
        chestToOpen,
        lastUsedMissions,
        missionsData,
        diamonds,
        energy,
        missionChangeIntervalIndex,
        missionChangeTime
    }

    private static GameDataManager instance = null;

    public static GameDataManager Instance
    {
        get
        {
            // A destroyed cached object also tests false here, so a new search runs then.
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameDataManager)) as GameDataManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public static int PlayerPrefsGetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void PlayerPrefsSetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string PlayerPrefsGetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void PlayerPrefsSetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static void PlayerPrefsDeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static int GetInt(PrefsType type, int defaultValue)
    {
        // For example, PrefsType.diamonds reads the key "diamonds".
        return PlayerPrefsGetInt(type.ToString(), defaultValue);
    }

    public static void SetInt(PrefsType type, int value)
    {
        PlayerPrefsSetInt(type.ToString(), value);
    }

    public static string GetString(PrefsType type, string defaultValue)
    {
        return PlayerPrefsGetString(type.ToString(), defaultValue);
    }

    public static void SetString(PrefsType type, string value)
    {
        PlayerPrefsSetString(type.ToString(), value);
    }

    private string LevelKey(string key, int levelID)
    {
        // With the stem "levelProgress" and a suffix such as "_2", the key is "levelProgress_2".
        return key + LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix;
    }

    /// <summary>
    /// 0..100
    /// </summary>
    public int GetLevelProgress(int levelID)
    {
        return PlayerPrefsGetInt(LevelKey("levelProgress", levelID), 0);
    }

    public int GetLevelMaxCombo(int levelID)
    {
        return PlayerPrefsGetInt(LevelKey("levelMaxCombo", levelID), 0);
    }

    /// <summary>
    /// The first level of the list is always unlocked.
    /// </summary>
    public bool IsLevelUnlocked(int levelID)
    {
        if (LevelManager.Instance.GetLevelInfoWithID(levelID).indexOnList == 0)
            return true;

        // Only a saved 1 counts; any other value, including the default 0, means locked.
        return PlayerPrefsGetInt(LevelKey("levelUnlocked", levelID), 0) == 1;
    }

    public bool IsLevelPerfectCombo(int levelID)
    {
        // A level whose maxCombo is 0 counts as perfect even when it has never been played, since
        // 0 >= 0.
        return GetLevelMaxCombo(levelID) >= LevelManager.Instance.GetLevelInfoWithID(levelID).maxCombo;
    }

    public int GetUnlockedLevelsCount()
    {
        int count = 0;
        // The loop index is passed as the level ID, so this count assumes the IDs run from 0 to
        // LevelsCount - 1.
        for (int i = 0; i < LevelManager.Instance.LevelsCount; i++)
        {
            if (IsLevelUnlocked(i))
                count++;
        }

        return count;
    }
}
