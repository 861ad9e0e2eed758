using UnityEngine;

/// <summary>
/// One background particle: a sprite sized within its level's range.
/// </summary>
public class BgParticle : MonoBehaviour
{
    // The music sample that this particle follows.
    public int sampleIndex;

    private SpriteRenderer rend;
    private Vector3 startScale;

    private void Awake()
    {
        rend = GetComponent<SpriteRenderer>();
        startScale = transform.localScale;
    }

    public void Show()
    {
        rend.enabled = true;
    }

    public void Hide()
    {
        rend.enabled = false;
    }

    public void SetSprite(Sprite sprite)
    {
        rend.sprite = sprite;
    }

    public void SetMinMaxScale(float min, float max)
    {
        float scale = Random.Range(min, max);
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public void ResetOnGameStart()
    {
        transform.localScale = startScale;
    }
}
