using UnityEngine;

/// <summary>
/// The game camera, which follows the player along the level.
/// </summary>
public class CameraMove : MonoBehaviour
{
    public Camera gameCamera;
    // A level's path starts at its first brick, at the origin of the level scene.
    public Vector3 firstBrickOffset;

    private static CameraMove instance = null;

    public static CameraMove Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(CameraMove)) as CameraMove;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void SetPositionToFirstBrick()
    {
        gameCamera.transform.position = firstBrickOffset;
    }
}
