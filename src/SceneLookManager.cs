/*
 * Makes runtime copies of the two brick materials in Awake, and switches the background camera's
 * object on or off.
 */
using UnityEngine;

/// <summary>
/// The look of the scene: the brick materials that a level recolours and the menu background camera.
/// </summary>
public class SceneLookManager : MonoBehaviour
{
    public Material defaultBrickMaterial;
    public Material disabledBrickMaterial;
    public Camera bgCamera;

    public Material defaultBrickMaterialInstance;
    public Material disabledBrickMaterialInstance;

    private static SceneLookManager instance = null;

    public static SceneLookManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(SceneLookManager)) as SceneLookManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    private void Awake()
    {
        // Recolouring the copies leaves the material assets untouched. Other scripts must use the
        // Instance fields, which stay null until Awake has run.
        defaultBrickMaterialInstance = new Material(defaultBrickMaterial);
        disabledBrickMaterialInstance = new Material(disabledBrickMaterial);
    }

    public void SetBgCameraActive(bool active)
    {
        // Turning off the camera's whole object also turns off every component on it.
        bgCamera.gameObject.SetActive(active);
    }
}
