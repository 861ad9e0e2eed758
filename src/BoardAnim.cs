/*
 * Groups the GUI animation components of one board and drives them together. Show, Hide,
 * ShowWithoutAnim and HideImmediately forward the matching call to each of the four arrays and set
 * isShown. HideControls touches only the controls array and leaves isShown unchanged. BoardManager
 * calls it on the other boards when the incoming board has dontHideOther set.
 */
using UnityEngine;

public class BoardAnim : MonoBehaviour
{
    /// <summary>
    /// When set on the board being switched to, the other boards keep their content visible and
    /// only lose their controls.
    /// </summary>
    public bool dontHideOther;

    // gui vars
    public GuiAnim[] guiAnims;
    public GuiRectAnim[] guiRectAnims;
    public GuiImageAnim[] guiImageAnims;
    public GuiRectAnim[] controllsAnims;

    /// <summary>
    /// Reflects the last Show, Hide, ShowWithoutAnim or HideImmediately call; HideControls does not
    /// update it.
    /// </summary>
    public bool isShown = false;
        
    public void Show()
    {
        isShown = true;

        // Every array must be assigned, since each loop reads Length without a null check.
        for (int i = 0, tmax = guiAnims.Length; i < tmax; i++)
        {
            guiAnims[i].Show();
        }

        for (int i = 0, tmax = guiRectAnims.Length; i < tmax; i++)
        {
            guiRectAnims[i].Show();
        }

        for (int i = 0, tmax = guiImageAnims.Length; i < tmax; i++)
        {
            guiImageAnims[i].Show();
        }

        for (int i = 0, tmax = controllsAnims.Length; i < tmax; i++)
        {
            controllsAnims[i].Show();
        }
    }

    public void Hide()
    {
        isShown = false;

        for (int i = 0, tmax = guiAnims.Length; i < tmax; i++)
        {
            guiAnims[i].Hide();
        }

        for (int i = 0, tmax = guiRectAnims.Length; i < tmax; i++)
        {
            guiRectAnims[i].Hide();
        }

        for (int i = 0, tmax = guiImageAnims.Length; i < tmax; i++)
        {
            guiImageAnims[i].Hide();
        }

        for (int i = 0, tmax = controllsAnims.Length; i < tmax; i++)
        {
            controllsAnims[i].Hide();
        }
    }

    public void ShowWithoutAnim()
    {
        isShown = true;

        for (int i = 0, tmax = guiAnims.Length; i < tmax; i++)
        {
            guiAnims[i].ShowWithoutAnim();
        }

        for (int i = 0, tmax = guiRectAnims.Length; i < tmax; i++)
        {
            guiRectAnims[i].ShowWithoutAnim();
        }

        for (int i = 0, tmax = guiImageAnims.Length; i < tmax; i++)
        {
            guiImageAnims[i].ShowWithoutAnim();
        }

        for (int i = 0, tmax = controllsAnims.Length; i < tmax; i++)
        {
            controllsAnims[i].ShowWithoutAnim();
        }
    }

    public void HideImmediately()
    {
        isShown = false;

        for (int i = 0, tmax = guiAnims.Length; i < tmax; i++)
        {
            guiAnims[i].HideImmediately();
        }

        for (int i = 0, tmax = guiRectAnims.Length; i < tmax; i++)
        {
            guiRectAnims[i].HideImmediately();
        }

        for (int i = 0, tmax = guiImageAnims.Length; i < tmax; i++)
        {
            guiImageAnims[i].Hide();
        }

        for (int i = 0, tmax = controllsAnims.Length; i < tmax; i++)
        {
            controllsAnims[i].HideImmediately();
        }
    }

    /// <summary>
    /// Leaves the rest of the board as it is, so the board can stay visible beneath another one.
    /// </summary>
    public void HideControls()
    {
        for (int i = 0; i < controllsAnims.Length; i++)
        {
            controllsAnims[i].Hide();
        }
    }

}
