/*
 * Drives the menu flow by switching boards on BoardManager. Start subscribes to LevelManager's
 * load-done and level-start events and opens the level select board. A finished load records
 * currentLevelID and switches to the gameplay board; the later start event sets IsPlaying and
 * raises OnGameStart. ShowLevelsBoard undoes this: it clears IsPlaying, unloads the level, returns
 * to level select, hides the fade plane and may show the shop tutorial.
 */
using UnityEngine;

/// <summary>
/// The game's flow: the first screen, loading into a level, playing, pausing and leaving it.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static bool blockButtons = false;

    public bool paused;
    public bool darkModeEnabled;
    public bool darkModeMaterialEnabled;
    /// <summary>
    /// Stays -1 until the first level finishes loading.
    /// </summary>
    public int currentLevelID = -1;

    public ShopTutorialController shopTutorialController;

    public System.Action OnGameStart;
    // Raised by the gameplay, which this menu code does not hold.
    public System.Action OnGameLevelWin;
    public System.Action OnGameOver;

    private static GameManager instance = null;

    public static GameManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameManager)) as GameManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    /// <summary>
    /// True from a level's start until the levels board is shown again.
    /// </summary>
    public bool IsPlaying { get; private set; }

    private void Start()
    {
        LevelManager.Instance.OnLevelLoadIsDone += HandleLevelLoadIsDone;
        LevelManager.Instance.OnLevelStarts += HandleLevelStarts;

        BoardManager.Instance.SwitchBoard(BoardManager.Board.levelSelect);
    }

    private void HandleLevelLoadIsDone(int levelID)
    {
        currentLevelID = levelID;
        BoardManager.Instance.SwitchBoard(BoardManager.Board.gameplay);
    }

    private void HandleLevelStarts(int levelID)
    {
        IsPlaying = true;

        // The check lets the event fire with no subscribers.
        if (OnGameStart != null)
            OnGameStart();
    }

    public void BackButton()
    {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.BackBoard();
    }

    public void ShowLevelsBoard()
    {
        IsPlaying = false;
        LevelManager.Instance.UnloadLoadedLevel();
        BoardManager.Instance.SwitchBoard(BoardManager.Board.levelSelect);
        FadePlaneAndLoadingInfoControler.Instance.Hide(4f);

        if (shopTutorialController.CanShow())
        {
            shopTutorialController.Show();
        }
    }

    public void SetPause(bool pause)
    {
        paused = pause;
        // A time scale of 0 freezes Time.deltaTime motion and WaitForSeconds, while the
        // unscaled-time GUI animations keep moving.
        Time.timeScale = pause ? 0f : 1f;
        BoardManager.Instance.SwitchBoard(pause ? BoardManager.Board.pause : BoardManager.Board.gameplay);
    }

    /// <summary>
    /// Unlike SetPause(false), this leaves the current board as it is.
    /// </summary>
    public void ClearPauseFlag()
    {
        paused = false;
        Time.timeScale = 1f;
    }

    public void ShowEnergyPanel(bool show)
    {
        // Passing false does nothing; the panel is not closed here.
        if (show)
        {
            BoardManager.Instance.SwitchBoard(BoardManager.Board.energy);
        }
    }

    public void ShowDiamondShop()
    {
        BoardManager.Instance.SwitchBoard(BoardManager.Board.diamondShop);
    }
}
