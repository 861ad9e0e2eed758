using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's saved energy, full when nothing is saved yet. A level needs some to start.
/// </summary>
public class EnergyManager : MonoBehaviour
{
    public int maxEnergy = 5;
    public Text energyText;

    private static EnergyManager instance = null;

    public static EnergyManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(EnergyManager)) as EnergyManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public int Energy
    {
        get { return GameDataManager.GetInt(GameDataManager.PrefsType.energy, maxEnergy); }
    }

    public bool HasEnergy()
    {
        return Energy > 0;
    }

    public void UpdateBoard()
    {
        energyText.text = Energy + "/" + maxEnergy;
    }
}
