using UnityEngine;

/// <summary>
/// A GUI part that slides between its shown position (where the scene places it) and hiddenPosition.
/// Unscaled time, so it also moves while the game is paused.
/// </summary>
public class GuiAnim : MonoBehaviour
{
    public Vector3 hiddenPosition;
    public float speed = 10f;
    public bool isShown = true;

    private Vector3 shownPosition;

    private void Awake()
    {
        shownPosition = transform.localPosition;
    }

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
        transform.localPosition = shownPosition;
    }

    public void HideImmediately()
    {
        isShown = false;
        transform.localPosition = hiddenPosition;
    }

    private void Update()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, isShown ? shownPosition : hiddenPosition, Time.unscaledDeltaTime * speed);
    }
}
