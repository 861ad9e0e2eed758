/*
 * Switches the gameplay board between its two panels by turning on the one that matches the State
 * and turning off the other, while Hide turns both off. Show with no argument opens in the start
 * state. Instance finds the scene's object on first use and caches it.
 */
using UnityEngine;

/// <summary>
/// The gameplay board: its opening state (level loaded, waiting for the start) and the running level.
/// </summary>
public class GameplayBoardController : MonoBehaviour
{
    public enum State
    {
        start,
        gameplay
    }

    public GameObject startPanel;
    public GameObject gameplayPanel;

    private static GameplayBoardController instance = null;

    public static GameplayBoardController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameplayBoardController)) as GameplayBoardController;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void Show()
    {
        Show(State.start);
    }

    public void Show(State state)
    {
        // For either state exactly one panel ends up active.
        startPanel.SetActive(state == State.start);
        gameplayPanel.SetActive(state == State.gameplay);
    }

    public void Hide()
    {
        startPanel.SetActive(false);
        gameplayPanel.SetActive(false);
    }
}
