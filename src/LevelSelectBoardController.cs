/*
 * Shows, hides or fades out the level select board's 3D object by changing its material's alpha
 * and the object's active state. Every entry point first stops running coroutines, so Show or Hide
 * cuts off a fade that is in progress. Show resets alpha to 1 so that a faded material is visible
 * again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The level select screen's 3D object.
/// </summary>
public class LevelSelectBoardController : MonoBehaviour
{
    public static bool ignoreStartGameButton = false;

    public GameObject whole3DObject;
    public Material whole3DMaterial;
    public float fadeSpeed = 4f;

    private static LevelSelectBoardController instance = null;

    public static LevelSelectBoardController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(LevelSelectBoardController)) as LevelSelectBoardController;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void Show()
    {
        StopAllCoroutines();
        SetAlpha(1f);
        whole3DObject.SetActive(true);
    }

    public void Hide()
    {
        StopAllCoroutines();
        whole3DObject.SetActive(false);
    }

    public void FadeAndDisableWhole3DObject()
    {
        StopAllCoroutines();
        StartCoroutine(FadeAndDisableCor());
    }

    private IEnumerator FadeAndDisableCor()
    {
        float alpha = whole3DMaterial.color.a;
        while (alpha > 0)
        {
            // At fadeSpeed 4, alpha falls from 1 to 0 in 0.25 s. The fade uses scaled time, so it
            // stalls while the time scale is 0.
            alpha = Mathf.MoveTowards(alpha, 0f, Time.deltaTime * fadeSpeed);
            SetAlpha(alpha);
            yield return null;
        }

        // The object is turned off only once alpha has reached 0.
        whole3DObject.SetActive(false);
    }

    private void SetAlpha(float alpha)
    {
        Color c = whole3DMaterial.color;
        c.a = alpha;
        whole3DMaterial.color = c;
    }
}
