/*
 * Holds the progress bar's marker objects and turns them all off on request. Instance finds and
 * caches the scene's object, or gives null when none exists.
 */
using UnityEngine;

/// <summary>
/// The level's progress bar and its markers.
/// </summary>
public class GameplayProgressController : MonoBehaviour
{
    public GameObject[] markers;

    private static GameplayProgressController instance = null;

    public static GameplayProgressController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameplayProgressController)) as GameplayProgressController;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void HideMarkers()
    {
        // Markers are only turned off here; nothing in this file turns them on.
        for (int i = 0; i < markers.Length; i++)
        {
            markers[i].SetActive(false);
        }
    }
}
