/*
 * Exercises BoardManager's board switching through the Game harness. Each test calls Game.Start to
 * reload the scene, drives it with text commands through Game.Run, then asserts on the singleton
 * managers. Switch issues one SwitchBoard command per board, in the order given. Anim finds a
 * board's animation at the index equal to its enum value. Tests of the held-touch popup first call
 * StartChecking, which opens the settings board, starts the prefs-clear check and waits briefly
 * before any touches are simulated.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Board = BoardManager.Board;

public class BoardTests
{
    static BoardManager Boards => BoardManager.Instance;

    static SettingsDebug Panel => (SettingsDebug)Object.FindObjectOfType(typeof(SettingsDebug));

    /// <summary>
    /// The lookup casts the enum to int, so every Board value must sit at that same position in the
    /// boards array.
    /// </summary>
    static BoardAnim Anim(Board board) => Boards.boards[(int)board];

    static void Switch(params Board[] boards)
    {
        foreach (Board board in boards)
            Game.Run("call BoardManager SwitchBoard " + board);
    }

    static void StartChecking()
    {
        Game.Run("call BoardManager SwitchBoard settings", "call SettingsDebug StartCheckingPrefsClear", "wait 0.1");
    }

    [Fact]
    public void StartShowsOnlyLevelSelect()
    {
        Game.Start();

        Assert.Equal(Board.levelSelect, Boards.currentBoard);
        // Exactly one animation, the level select one, may report isShown; every other board must
        // start hidden.
        Assert.All(Boards.boards, b => Assert.Equal(b == Anim(Board.levelSelect), b.isShown));
        Assert.True(LevelSelectBoardController.Instance.whole3DObject.activeSelf);
    }

    [Fact]
    public void LeavingBoardRunsItsHideHook()
    {
        Game.Start();
        // Going through shop before gameplay checks both hooks: leaving shop clears its show flag,
        // and entering gameplay from the menu keeps the main_menu state and shows the start panel.
        Switch(Board.shop, Board.gameplay);

        Assert.False(Boards.shop.show);
        Assert.Equal(PMGameState.main_menu, PluginManager.GameState);
        Assert.True(GameplayBoardController.Instance.startPanel.activeSelf);

        Switch(Board.missions);

        Assert.False(GameplayBoardController.Instance.startPanel.activeSelf);
    }

    [Theory]
    [InlineData(Board.missions, "Mission0Description")]
    [InlineData(Board.gameOver, "GameOverProgress")]
    [InlineData(Board.energy, "Energy")]
    [InlineData(Board.diamondShop, "DiamondShopDiamonds")]
    public void EnteringBoardUpdatesIt(Board board, string textName)
    {
        Game.Start();
        // The search includes inactive objects, and blanking the text means the non-empty check
        // below can only pass if entering the board rewrote it.
        Text text = Object.FindObjectsOfType(typeof(Text), true).Cast<Text>().First(t => t.name == textName);
        text.text = "";

        Switch(board);

        Assert.NotEmpty(text.text);
    }

    [Fact]
    public void DontHideOtherBoardOnlyHidesOtherControls()
    {
        Game.Start();

        // Exit leaves the board under it on screen: level select and its gui animation stay shown,
        // and only its first controls animation is hidden.
        Switch(Board.exit);

        Assert.True(Anim(Board.exit).isShown);
        Assert.True(Anim(Board.levelSelect).isShown);
        Assert.True(Anim(Board.levelSelect).guiAnims[0].isShown);
        Assert.False(Anim(Board.levelSelect).controllsAnims[0].isShown);
    }

    [Fact]
    public void SwitchToCurrentBoardChangesNothingAndBackWalksHistory()
    {
        Game.Start();
        // The two second wait lets the shop camera settle before its position is recorded.
        Game.Run("call BoardManager SwitchBoard settings", "call BoardManager SwitchBoard shop", "wait 2");
        Vector3 camera = Boards.shop.cameraTrans.localPosition;

        Switch(Board.shop);

        Assert.Equal(camera, Boards.shop.cameraTrans.localPosition);
        // History is read newest first: shop, settings, then the starting level select. Each
        // BackBoard pops one entry, so two calls leave only level select.
        Assert.Equal(new object[] { Board.shop, Board.settings, Board.levelSelect }, Boards.lastBoards.ToArray());
        Boards.BackBoard();
        Assert.Equal(Board.settings, Boards.currentBoard);
        Boards.BackBoard();
        Assert.Equal(Board.levelSelect, Boards.currentBoard);
        Assert.Equal(new object[] { Board.levelSelect }, Boards.lastBoards.ToArray());

        // Revisiting settings after shop and pressing Escape must land on level select rather than
        // on shop.
        Game.Run("call BoardManager SwitchBoard settings", "call BoardManager SwitchBoard shop", "wait 2",
            "call BoardManager SwitchBoard settings", "key Escape");
        Assert.Equal(Board.levelSelect, Boards.currentBoard);
    }

    [Fact]
    public void DelayedSwitchLandsAfterItsDelayAndRefusesDirectSwitches()
    {
        Game.Start();

        // The trailing 1 delays the missions switch by a second. The energy switch issued
        // meanwhile must be refused and logged, so the board is still level select at 0.9 s and
        // missions at 1.1 s.
        Game.Run("call BoardManager SwitchBoard missions 1", "call BoardManager SwitchBoard energy", "wait 0.9");

        Assert.Equal(Board.levelSelect, Boards.currentBoard);
        Assert.Contains("delaySwitch = True, toBoard = energy", Game.Log.ToString());
        Game.Run("wait 0.2");
        Assert.Equal(Board.missions, Boards.currentBoard);
    }

    [Fact]
    public void EscapeOnLevelSelectPlaysSoundAndOpensExit()
    {
        Game.Start();

        Game.Run("key Escape");

        Assert.Equal(Board.exit, Boards.currentBoard);
        Assert.Equal("buttonDown", SoundManager.Instance.audioSource.clip.name);
        Game.Run("key Escape");
        Assert.Equal(Board.levelSelect, Boards.currentBoard);
    }

    [Theory]
    [InlineData(Board.exit, Board.loading)]
    [InlineData(Board.settings, Board.loading)]
    [InlineData(Board.energy, Board.loading)]
    [InlineData(Board.shop, Board.loading)]
    [InlineData(Board.gameOver, Board.levelSelect)]
    [InlineData(Board.gameplay, Board.levelSelect)]
    [InlineData(Board.shopTutorial, Board.shopTutorial)]
    public void EscapeOnBoard(Board board, Board expected)
    {
        Game.Start();
        // Loading is entered first so a board whose Escape goes back lands on loading, which
        // differs from the starting level select. Game over and gameplay go to level select
        // instead, and shopTutorial stays put.
        Switch(Board.loading, board);

        Game.Run("key Escape");

        Assert.Equal(expected, Boards.currentBoard);
    }

    [Fact]
    public void EscapeDuringPlayPausesOnceAndResumes()
    {
        Game.Start();
        // Starts level 0, waits for it to load, begins play, then presses Escape once.
        Game.Run("call LevelManager StartLevelButtonPressed 0", "wait 3", "call LevelManager StartLevelGameplay", "key Escape");

        Assert.Equal(Board.pause, Boards.currentBoard);
        Assert.True(GameManager.Instance.paused);
        Assert.Equal(0f, Time.timeScale);

        // Switching straight back to gameplay does not resume, and Escape there leaves gameplay
        // current and the game still paused.
        Game.Run("call BoardManager SwitchBoard gameplay", "key Escape");
        Assert.Equal(Board.gameplay, Boards.currentBoard);
        Assert.True(GameManager.Instance.paused);

        // Only Escape pressed on the pause board resumes, and it also puts timeScale back from 0
        // to 1.
        Switch(Board.pause);
        Game.Run("key Escape");
        Assert.Equal(Board.gameplay, Boards.currentBoard);
        Assert.False(GameManager.Instance.paused);
        Assert.Equal(1f, Time.timeScale);
    }

    [Theory]
    [InlineData("PopupOk", true)]
    [InlineData("PopupNo", false)]
    public void HeldTouchesOpenPopupWhoseAnswerClosesIt(string answer, bool cleared)
    {
        Game.Start();
        StartChecking();
        // Four touches held for 3.6 s must open the confirmation popup.
        Game.Run("touches 4", "wait 3.6");
        Assert.True(Panel.popupObj.activeSelf);

        // Touches are released before answering. PopupOk must clear missionsData and show the
        // cleared notice; PopupNo must keep both as they were.
        Game.Run("touches 0", "call SettingsDebug " + answer);

        Assert.False(Panel.popupObj.activeSelf);
        Assert.Equal(cleared, Panel.prefsClearedObj.activeSelf);
        Assert.Equal(cleared, PlayerPrefs.GetString("missionsData", "") == "");
        // The cleared notice must hide again about three seconds later.
        Game.Run("wait 3.1");
        Assert.False(Panel.prefsClearedObj.activeSelf);
    }

    [Fact]
    public void FewerThanFourTouchesRestartsTheHold()
    {
        Game.Start();
        StartChecking();
        // Dropping to three touches for 0.1 s restarts the hold. The popup is still closed 3 s
        // into the second hold and open after 3.6 s, the same threshold as the test above.
        Game.Run("touches 4", "wait 3", "touches 3", "wait 0.1", "touches 4", "wait 3");

        Assert.False(Panel.popupObj.activeSelf);
        Game.Run("wait 0.6");
        Assert.True(Panel.popupObj.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HeldTouchesDoNothingWhileCheckingIsOff(bool leaveSettings)
    {
        Game.Start();
        // With false, checking is never started; with true, it starts and then settings is left
        // for shop. Either way, four touches for 4 s must open nothing.
        if (leaveSettings)
        {
            StartChecking();
            Switch(Board.shop);
        }

        Game.Run("touches 4", "wait 4");

        Assert.False(Panel.popupObj.activeSelf);
    }

    [Fact]
    public void DisabledGuiKeepsGameplayBoardHiddenButShowsItsController()
    {
        Game.Start();
        // The start panel is deactivated first, so the later assertion proves that entering
        // gameplay turned it back on.
        GameplayBoardController.Instance.startPanel.SetActive(false);

        // With the GUI off, the gameplay board animation stays hidden while its controller still
        // shows the start panel; a second toggle restores the "GUI: on" label.
        Game.Run("call SettingsDebug EnableDisableGUI", "call BoardManager SwitchBoard gameplay");

        Assert.Equal("GUI: off", Panel.enableDisableGUIButtonText.text);
        Assert.False(Anim(Board.gameplay).isShown);
        Assert.True(GameplayBoardController.Instance.startPanel.activeSelf);
        Game.Run("call SettingsDebug EnableDisableGUI");
        Assert.Equal("GUI: on", Panel.enableDisableGUIButtonText.text);
    }
}
