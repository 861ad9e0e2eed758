/*
 * Records the ball's local position and rotation in Awake, and ResetTrans puts the ball back in
 * that pose. Instance finds and caches the scene's object.
 */
using UnityEngine;

/// <summary>
/// The player's ball, which moves along the level.
/// </summary>
public class PlayerMovingTowards : MonoBehaviour
{
    private Vector3 startPosition;
    private Quaternion startRotation;

    private static PlayerMovingTowards instance = null;

    public static PlayerMovingTowards Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(PlayerMovingTowards)) as PlayerMovingTowards;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    private void Awake()
    {
        // The pose is taken once; later moves do not change it.
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
    }

    public void ResetTrans()
    {
        transform.localPosition = startPosition;
        transform.localRotation = startRotation;
    }
}
