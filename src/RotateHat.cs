/*
 * Makes the hat hop once. Over jumpTime seconds of unscaled time, its height follows a half sine
 * from 0 up to jumpHeight and back down, and then it snaps to the position saved in Awake.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The hat on the shop's preview ball.
/// </summary>
public class RotateHat : MonoBehaviour
{
    public float jumpHeight = 0.3f;
    public float jumpTime = 0.3f;

    private Vector3 startPosition;

    private void Awake()
    {
        startPosition = transform.localPosition;
    }

    /// <summary>
    /// The hat hops once.
    /// </summary>
    public void Jump()
    {
        // Each hop is measured from the saved start, so restarting mid-hop never adds height.
        StopAllCoroutines();
        StartCoroutine(JumpCor());
    }

    private IEnumerator JumpCor()
    {
        // With jumpTime 0.3, t reaches 0.5 after 0.15 s, where sin(π/2) = 1 lifts the hat by 0.3.
        for (float t = 0; t < 1f; t += Time.unscaledDeltaTime / jumpTime)
        {
            transform.localPosition = startPosition + new Vector3(0f, (float)System.Math.Sin(System.Math.PI * t) * jumpHeight, 0f);
            yield return null;
        }

        transform.localPosition = startPosition;
    }
}
