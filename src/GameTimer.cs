/*
 * On each level start it cancels any pending count, waits one beat of 60 / BPM seconds and then
 * raises OnFirstBeat. At 120 BPM the wait is 0.5 s. The wait uses scaled time, so a pause holds
 * it, and StopMusic cancels it so the event does not fire.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The level's beat clock: counts from the level's start at its BPM and raises OnFirstBeat once.
/// </summary>
public class GameTimer : MonoBehaviour
{
    public System.Action OnFirstBeat;

    private static GameTimer instance = null;

    public static GameTimer Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameTimer)) as GameTimer;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    private void Start()
    {
        LevelManager.Instance.OnLevelStarts += HandleLevelStarts;
    }

    private void HandleLevelStarts(int levelID)
    {
        // Stopping first means a restart never leaves two counts running.
        StopMusic();
        StartCoroutine(CountToFirstBeat(60f / LevelManager.Instance.currentLevelInfo.BPM));
    }

    private IEnumerator CountToFirstBeat(float beatLength)
    {
        yield return new WaitForSeconds(beatLength);

        if (OnFirstBeat != null)
            OnFirstBeat();
    }

    public void StopMusic()
    {
        StopAllCoroutines();
    }
}
