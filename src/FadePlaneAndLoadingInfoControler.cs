/*
 * Fades a sprite plane's alpha toward 1 or 0 inside a coroutine, one step per frame. Show and Hide
 * stop any running fade first, so only one coroutine ever changes alpha. ready turns true only
 * when a fade-in finishes or ShowImmediately runs, and a finished fade-out disables the plane. The
 * loading bar is separate: ShowProgress scales its fill and HideProgress deactivates it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A full-screen plane that fades in over the screen while a level loads, with a loading bar.
/// </summary>
public class FadePlaneAndLoadingInfoControler : MonoBehaviour
{
    public SpriteRenderer plane;
    public GameObject progressBarObj;
    public Transform progressBar;

    /// <summary>
    /// True once the plane is opaque.
    /// </summary>
    public bool ready = false;

    private static FadePlaneAndLoadingInfoControler instance = null;

    public static FadePlaneAndLoadingInfoControler Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(FadePlaneAndLoadingInfoControler)) as FadePlaneAndLoadingInfoControler;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void Show(float speed, int info)
    {
        ready = false;
        plane.enabled = true;
        // Stops any earlier fade-out, which would otherwise keep lowering alpha and then disable
        // the plane.
        StopAllCoroutines();
        StartCoroutine(FadeCor(1f, speed));
    }

    public void ShowImmediately()
    {
        StopAllCoroutines();
        SetAlpha(1f);
        plane.enabled = true;
        ready = true;
    }

    /// <summary>
    /// The plane stays enabled while fading and is only disabled when alpha reaches 0.
    /// </summary>
    public void Hide(float speed)
    {
        ready = false;
        StopAllCoroutines();
        StartCoroutine(FadeCor(0f, speed));
    }

    /// <summary>
    /// progress: 0..1
    /// </summary>
    public void ShowProgress(float progress)
    {
        progressBarObj.SetActive(true);
        // Only x scales, so 0.25 gives a quarter-width fill and 1.4 is clamped to full width.
        progressBar.localScale = new Vector3(Mathf.Clamp01(progress), 1f, 1f);
    }

    public void HideProgress()
    {
        progressBarObj.SetActive(false);
    }

    private IEnumerator FadeCor(float targetAlpha, float speed)
    {
        float alpha = plane.color.a;
        while (alpha != targetAlpha)
        {
            // MoveTowards lands exactly on the target, which ends the loop; with speed 2 at 60
            // fps, alpha moves 1/30 a frame, so 0 to 1 takes 30 frames.
            alpha = Mathf.MoveTowards(alpha, targetAlpha, Time.deltaTime * speed);
            SetAlpha(alpha);
            yield return null;
        }

        // A target of 0 is the only fade-out, so any positive target counts as shown.
        if (targetAlpha > 0)
            ready = true;
        else
            plane.enabled = false;
    }

    private void SetAlpha(float alpha)
    {
        // Color is a struct, so it is copied, changed and assigned back.
        Color c = plane.color;
        c.a = alpha;
        plane.color = c;
    }
}
