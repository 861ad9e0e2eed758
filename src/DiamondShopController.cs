/*
 * Writes the player's diamond count, read from the missions board controller through
 * MissionsManager, onto the diamond shop board.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The diamond shop board.
/// </summary>
public class DiamondShopController : MonoBehaviour
{
    public Text diamondsText;

    private static DiamondShopController instance = null;

    public static DiamondShopController Instance
    {
        get
        {
            // Unity's bool test also treats a destroyed object as missing, so the lookup runs
            // again.
            if (!instance)
            {
                instance = FindObjectOfType(typeof(DiamondShopController)) as DiamondShopController;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void UpdateBoard()
    {
        // N0 groups digits and drops decimals, e.g. 12345 shows as 12,345 in en-US.
        diamondsText.text = MissionsManager.Instance.missionBoardController.Diamonds.ToString("N0");
    }
}
