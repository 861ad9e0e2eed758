/*
 * Switches between full-screen GUI boards and keeps a back-navigation history. Each Board value
 * indexes the boards array, so the array order must follow the enum from levelSelect upward.
 * SwitchBoard updates the history stack and calls the hide hook of the outgoing board's
 * controller. It then shows the new board, hides or strips the others, and calls the incoming
 * board's refresh hook. BackBoard and the Escape key in Update both route back through it, and a
 * delayed switch blocks direct switches until it fires.
 */
using UnityEngine;
using System.Collections;

public class BoardManager : MonoBehaviour
{

    public enum Board
    {
        /// <summary>
        /// none is only the starting value; passing it to SwitchBoard would index boards at -1.
        /// </summary>
        none = -1,
        levelSelect = 0,
        gameplay,
        gameOver,
        settings,
        shop,
        exit,
        pause,
        energy,
        rateMe,
        loading,
        tutorial,
        missions,
        diamondShop,
        registerLocalNotifications,
        languages,
        shopTutorial
    }

    public Board currentBoard = Board.none;

    // board transforms
    public BoardAnim[] boards;
    public bool[] showOver;

    // previous boards for back button
    public System.Collections.Stack lastBoards = null;

    private static BoardManager instance = null;

    private Canvas canvas;

    /// <summary>
    /// Found lazily and cached; null when no BoardManager is in the scene.
    /// </summary>
    public static BoardManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(BoardManager)) as BoardManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public Shop shop;
    public GameOverBoard gameOverBoard;

    private void Awake()
    {
        // Holds boxed Board values, with the current board on top once any switch has happened.
        lastBoards = new System.Collections.Stack();
        canvas = GetComponent<Canvas>();
        PluginManager.EnableAllTouchesEvent += EnableCanvas;
        PluginManager.DisableAllTouchesEvent += DisableCanvas;
    }

    /// <summary>
    /// PluginManager's touch events move the canvas between display 0 and display 1; on display 1
    /// it is not drawn on the main display.
    /// </summary>
    private void EnableCanvas()
    {
        canvas.targetDisplay = 0;
    }

    private void DisableCanvas()
    {
        canvas.targetDisplay = 1;
    }

    private bool delaySwitch = false;

    public void SwitchBoard(Board toBoard, float delay)
    {
        // Set before the coroutine starts, so any direct SwitchBoard call during the wait is
        // logged and ignored; the coroutine clears it just before switching.
        delaySwitch = true;

        StartCoroutine(SwitchBoardDelay(toBoard, delay));
    }

    private IEnumerator SwitchBoardDelay(Board toBoard, float delay)
    {
        // With a delay of zero or less no yield occurs, so the switch completes before
        // StartCoroutine returns.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        delaySwitch = false;
        SwitchBoard(toBoard);
    }

    public void SwitchBoard(Board toBoard)
    {
        // Switching to the board already shown does nothing and leaves the history untouched.
        if (currentBoard == toBoard || delaySwitch)
        {
            if (delaySwitch)
            {
                Debug.LogError("[GalmeLor]: delaySwitch = " + delaySwitch + ", toBoard = " + toBoard);
            }
            return;
        }

        // save past board
        if (lastBoards.Contains(toBoard))
        {
            // Revisiting a board in the history drops it and everything above it before it is
            // pushed again. For example, levelSelect, settings, languages (bottom to top),
            // switching to settings, leaves levelSelect, settings.
            while ((Board)lastBoards.Pop() != toBoard) { }
        }

        lastBoards.Push(toBoard);

        // Only settings, gameplay, levelSelect and shop have controller hooks to run on leaving;
        // other boards are just hidden by the loop below.
        switch (currentBoard)
        {
            case Board.settings:
                Settings.Instance.HandleHide();
                break;
            case Board.gameplay:
                GameplayBoardController.Instance.Hide();
                break;
            case Board.levelSelect:
                LevelSelectBoardController.Instance.Hide();
                break;
            case Board.shop:
                shop.Hide();
                break;
        }

        // switch boards
        currentBoard = toBoard;

        // Read from the incoming board: when true, every other board only hides its controls
        // instead of being hidden fully.
        var dontHideOtherFlag = boards[(int)currentBoard].dontHideOther;

        for (int i = 0; i < boards.Length; i++)
        {
            if (i == (int)currentBoard)
            {
                // With the debug GUI switch on, the gameplay board stays hidden even though it
                // becomes current.
                if (SettingsDebug.disableGUI && currentBoard == Board.gameplay)
                {
                }
                else
                {
                    boards[i].Show();
                }
            }
            else if (dontHideOtherFlag)
            {
                boards[i].HideControls();
            }
            else
            {
                boards[i].Hide();
            }
        }

        // Runs after the board animations start, so each controller refreshes the board it now
        // shows.
        switch (currentBoard)
        {
            case Board.levelSelect:
                LevelSelectBoardController.Instance.Show();
                break;
            case Board.shop:
                shop.Show();
                break;
            case Board.gameplay:
                GameplayBoardController.Instance.Show();
                break;
            case Board.missions:
                MissionsManager.Instance.missionBoardController.UpdateBoard(true);
                break;
            case Board.gameOver:
                gameOverBoard.UpdateBoard();
                break;
            case Board.energy:
                EnergyManager.Instance.UpdateBoard();
                break;
            case Board.diamondShop:
                DiamondShopController.Instance.UpdateBoard();
                break;
        }
    }

    public void BackBoard()
    {
        // The first Pop discards the current board and the second takes the one before it, which
        // SwitchBoard pushes back. The history needs at least two entries or Stack.Pop throws. For
        // example, levelSelect, settings becomes levelSelect.
        lastBoards.Pop();
        Board backBoard = (Board)lastBoards.Pop();

        SwitchBoard(backBoard);
    }

    private void Update()
    {
        // Unity also reports the Android back button as Escape. Boards without a case here, such
        // as loading and shopTutorial, ignore it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (currentBoard)
            {
                case Board.levelSelect:
                    SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
                    SwitchBoard(Board.exit);
                    break;
                case Board.settings:
                    GameManager.Instance.BackButton();
                    break;
                case Board.energy:
                    GameManager.Instance.BackButton();
                    break;
                case Board.gameOver:
                    GameManager.Instance.ShowLevelsBoard();
                    break;
                case Board.gameplay:
                    // Outside play, Escape returns to level select; during play it pauses, and
                    // once paused it does nothing on this board.
                    if (GameManager.Instance.IsPlaying == false)
                    {
                        GameManager.Instance.ShowLevelsBoard();
                    }
                    else if (!GameManager.Instance.paused)
                    {
                        GameManager.Instance.SetPause(true);
                    }
                    break;
                case Board.pause:
                    GameManager.Instance.SetPause(false);
                    break;
                case Board.exit:
                    GameManager.Instance.BackButton();
                    break;
                case Board.shop:
                case Board.rateMe:
                case Board.tutorial:
                case Board.missions:
                case Board.diamondShop:
                case Board.registerLocalNotifications:
                case Board.languages:
                    GameManager.Instance.BackButton();
                    break;
            }
        }
    }
}
