/*
 * Each frame moves the image's alpha toward 1 or 0 by at most speed × unscaled delta time, so at
 * speed 10 a full fade takes 0.1 s, and it keeps running during pause.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A GUI image that fades its colour's alpha in and out.
/// </summary>
public class GuiImageAnim : MonoBehaviour
{
    public Image image;
    public float speed = 10f;
    public bool isShown = true;

    public void Show()
    {
        isShown = true;
    }

    public void Hide()
    {
        isShown = false;
    }

    public void ShowWithoutAnim()
    {
        isShown = true;
        // Jumps to full alpha at once, and Update then holds it there.
        SetAlpha(1f);
    }

    private void Update()
    {
        SetAlpha(Mathf.MoveTowards(image.color.a, isShown ? 1f : 0f, Time.unscaledDeltaTime * speed));
    }

    private void SetAlpha(float alpha)
    {
        // Color is a struct, so it is copied, changed and assigned back.
        Color c = image.color;
        c.a = alpha;
        image.color = c;
    }
}
