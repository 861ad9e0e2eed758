/*
 * Holds per-level colour tables indexed by level ID.
 * SetCurrentColorsDescriptionToLevelsDefaultColors picks one level's brick colours, and
 * ForceOnColorChanged copies them onto SceneLookManager's material instances, so the pick must
 * come first.
 */
using UnityEngine;

/// <summary>
/// The colours of each level: light, fog and the level's default brick colours.
/// </summary>
public class GameColorManager : MonoBehaviour
{
    /// <summary>
    /// Serializable lets Commands.Format print it as {brickColor=..., disabledBrickColor=...}.
    /// </summary>
    [System.Serializable]
    public class ColorsDescription
    {
        public Color brickColor;
        public Color disabledBrickColor;
    }

    // One entry for each level, by level ID.
    public Color[] ambientColors;
    public Color[] fogColors;
    public ColorsDescription[] levelsDefaultColors;

    public Color menuAmbientColor;

    public ColorsDescription currentColorsDescription;

    private static GameColorManager instance = null;

    public static GameColorManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameColorManager)) as GameColorManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void SetCurrentColorsDescriptionToLevelsDefaultColors(int levelID)
    {
        // ColorsDescription is a class, so this shares the level's entry: changing current colours
        // changes that level's defaults. A level ID outside the array throws.
        currentColorsDescription = levelsDefaultColors[levelID];
    }

    public void ForceOnColorChanged()
    {
        SceneLookManager.Instance.defaultBrickMaterialInstance.color = currentColorsDescription.brickColor;
        SceneLookManager.Instance.disabledBrickMaterialInstance.color = currentColorsDescription.disabledBrickColor;
    }
}
