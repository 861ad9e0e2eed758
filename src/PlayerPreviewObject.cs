using UnityEngine;
using System.Collections;

/// <summary>
/// A preview of the player's ball with its hat: one texture a ball and one object a hat.
/// </summary>
public class PlayerPreviewObject : MonoBehaviour
{
    public Material ballMaterial;
    public Texture2D[] ballTextures;
    public GameObject[] hats;
    public float popSpeed = 4f;

    public void SetBallPreview(int ballIndex, bool anim)
    {
        ballMaterial.mainTexture = ballTextures[ballIndex];

        if (anim && gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
            StartCoroutine(PopCor());
        }
    }

    /// <summary>
    /// -1 shows no hat.
    /// </summary>
    public void SetHatPreview(int hatIndex)
    {
        for (int i = 0; i < hats.Length; i++)
        {
            hats[i].SetActive(i == hatIndex);
        }
    }

    private IEnumerator PopCor()
    {
        for (float scale = 0.8f; scale < 1f; scale += Time.unscaledDeltaTime * popSpeed)
        {
            transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }

        transform.localScale = Vector3.one;
    }
}
