using UnityEngine;

/// <summary>
/// A sprite that fades its colour's alpha in and out.
/// </summary>
public class SpriteColorAnim : MonoBehaviour
{
    public SpriteRenderer sprite;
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

    private void Update()
    {
        Color c = sprite.color;
        c.a = Mathf.MoveTowards(c.a, isShown ? 1f : 0f, Time.unscaledDeltaTime * speed);
        sprite.color = c;
    }
}
