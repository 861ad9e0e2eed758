using UnityEngine;

/// <summary>
/// The settings board.
/// </summary>
public class Settings : MonoBehaviour
{
    public SettingsDebug settingsDebug;

    private static Settings instance = null;

    public static Settings Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(Settings)) as Settings;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    /// <summary>
    /// Leaving the settings board stops the hidden debug panel's check.
    /// </summary>
    public void HandleHide()
    {
        settingsDebug.StopCheckingPrefsClear();
    }
}
