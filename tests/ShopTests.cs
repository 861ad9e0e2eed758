/*
 * Exercises the shop board end to end through scripted game commands. Each test seeds saved
 * preferences with Game.StartWith or Game.Start, opens the shop with Open, and drives buttons with
 * "call" and "wait" commands. It then asserts on Shop fields, PlayerPrefs values and the current
 * board. The static properties read live state from the BoardManager, GameManager and
 * MissionsManager singletons, so they reflect whichever game the latest start produced. Several
 * assertions sit between waits on purpose, to catch a state mid-animation such as a bought item
 * not yet equipped or a tab not yet switched.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Board = BoardManager.Board;

public class ShopTests
{
    static Shop Shop => BoardManager.Instance.shop;

    /// <summary>
    /// Scroller 0 is the balls slider and scroller 1 the hats slider, and scrollersPaddles takes
    /// the same first index, as in [0, 13] for ball 13.
    /// </summary>
    static Scroller Balls => Shop.scrollers[0];

    static Scroller Hats => Shop.scrollers[1];

    static Board Current => BoardManager.Instance.currentBoard;

    /// <summary>
    /// Identifies the shown ball by its texture name, which does not match the ID: equipped ball 13
    /// shows "Ball3", while ball 1 shows "Ball1".
    /// </summary>
    static string Ball(PlayerPreviewObject preview) => preview.ballMaterial.mainTexture.name;

    /// <summary>
    /// Array.FindIndex gives -1 when no hat object is active, which is how the tests check that no
    /// hat is worn. Hat IDs and child indexes also differ: hat 2 shows child 5 and hat 1 shows
    /// child 0.
    /// </summary>
    static int Hat(PlayerPreviewObject preview) => Array.FindIndex(preview.hats, h => h.activeSelf);

    /// <summary>
    /// The order is unlock, equip, unequip, and tests compare whole arrays, so reordering it breaks
    /// every button assertion.
    /// </summary>
    static bool[] Buttons => new[] { Shop.buttonUnlock.isShown, Shop.buttonEquip.isShown, Shop.buttonUnequip.isShown };

    /// <summary>
    /// Missing keys read as 0, so asserting 0 cannot tell a key set to 0 from one never written.
    /// </summary>
    static int Pref(string key) => PlayerPrefs.GetInt(key, 0);

    static ShopTutorialController Tutorial => GameManager.Instance.shopTutorialController;

    static int Diamonds => MissionsManager.Instance.missionBoardController.Diamonds;

    /// <summary>
    /// The shop switch and its wait of 2 run before the caller's commands, so those commands act on
    /// an opened shop. With no arguments, the method only opens the shop.
    /// </summary>
    static void Open(params string[] then)
    {
        Game.Run("call BoardManager SwitchBoard shop", "wait 2");
        Game.Run(then);
    }

    [Fact]
    public void OpenSlidesInOnEquippedItemsAndCloseSlidesOut()
    {
        // Ball 13 and hat 2 are both unlocked and equipped, so no action button should show and
        // the paddles in those slots are expected to be null.
        Game.StartWith("ballUnlocked13=1", "hatUnlocked2=1", "equippedBallID=13", "equippedHatID=2");

        Open();

        Assert.True(Shop.show && BoardManager.Instance.boards[(int)Board.shop].isShown && !BoardManager.Instance.boards[(int)Board.levelSelect].isShown);
        Assert.False(LevelSelectBoardController.Instance.whole3DObject.activeSelf);
        Assert.True(Shop.cameraTrans.localPosition.y < 0.2f);
        Assert.Equal("Hypno Ball", Shop.objectName.text);
        Assert.Equal(new[] { false, false, false }, Buttons);
        Assert.Equal(new[] { "Ball3", "Ball3" }, new[] { Ball(Shop.shopPlayerPreview), Ball(Shop.menuPlayerPreview) });
        Assert.Equal(new[] { 5, 5 }, new[] { Hat(Shop.shopPlayerPreview), Hat(Shop.menuPlayerPreview) });
        Assert.Equal(new[] { 13, 2 }, new[] { Balls.GetTargetIndex(), Hats.GetTargetIndex() });
        Assert.Equal(PMGameState.store, PluginManager.GameState);
        Assert.True(Shop.scrollersPaddles[0, 13] == null && Shop.scrollersPaddles[1, 2] == null);
        Assert.True(Shop.scrollersPaddles[0, 3].activeSelf && Shop.scrollersPaddles[1, 1].activeSelf);

        Game.Run("call GameManager BackButton", "wait 0.2");
        // Shortly after Back, the shop is still active with the camera partway between its open
        // and closed heights. Only after the further wait of 3 are both deactivated.
        Assert.True(Shop.gameObject.activeSelf && Shop.cameraTrans.localPosition.y is > 0.2f and < 9.9f);
        Assert.Equal(PMGameState.main_menu, PluginManager.GameState);

        Game.Run("wait 3");
        Assert.False(Shop.gameObject.activeSelf || Shop.cameraTrans.gameObject.activeSelf);
    }

    [Fact]
    public void ScrollingShowsTheSettledItem()
    {
        Game.Start();

        Open("call Shop ScrollRightButton", "wait 1.5");

        Assert.Equal(1, Balls.GetTargetIndex());
        // The price "300" here is the cost behind the 1000 to 700 drop in the buying test.
        Assert.Equal(new[] { "Ball1", "Stripped Ball", "300" }, new[] { Ball(Shop.shopPlayerPreview), Shop.objectName.text, Shop.objectPrice.text });
        Assert.Equal(new[] { true, false, false }, Buttons);
        Assert.True(Shop.mainPreviewPaddle.isShown);

        Game.Run("call Shop ScrollLeftButton", "wait 1.5");

        Assert.Equal("Black Ball", Shop.objectName.text);
    }

    [Fact]
    public void ButtonsFollowEquippedUnlockedAndLockedItems()
    {
        Game.StartWith("ballUnlocked1=1", "hatUnlocked1=1", "equippedHatID=1");

        Open();
        Assert.Equal(new[] { false, false, false }, Buttons);

        Game.Run("call Shop ScrollRightButton", "wait 1.5");
        // Ball 1 is unlocked but not equipped, so only Equip shows and the price is hidden.
        Assert.Equal(new[] { false, true, false }, Buttons);
        Assert.False(Shop.objectPrice.gameObject.activeSelf);

        Game.Run("call Shop ShowHatsShop", "wait 2.5");
        // Switching tabs leaves the balls slider on index 1. Hat 1 is equipped, so only Unequip
        // shows.
        Assert.Equal(1, Balls.GetTargetIndex());
        Assert.Equal(new[] { false, false, true }, Buttons);

        Game.Run("call Shop ScrollLeftButton", "wait 1.5");
        Assert.Equal(new[] { false, false, false }, Buttons);
    }

    [Fact]
    public void TabSwitchesAfterDipAndIsSavedForNextStart()
    {
        Game.Start();

        Open("call Shop ShowHatsShop", "wait 0.3");
        // At 0.3 the tab has not switched yet; the hats scroller appears only after the longer
        // wait.
        Assert.True(Balls.gameObject.activeSelf);

        Game.Run("wait 2");
        Assert.True(Hats.gameObject.activeSelf && !Balls.gameObject.activeSelf);
        Assert.Equal("switchShopState", SoundManager.Instance.audioSource.clip.name);
        Assert.Equal("No hat", Shop.objectName.text);

        // Restarting with kept prefs reopens on the hats tab. Returning to balls stores shopState
        // 0.
        Game.Start(keepPrefs: true);
        Open();
        Assert.True(Hats.gameObject.activeSelf && !Balls.gameObject.activeSelf);

        Game.Run("call Shop ShowBallsShop", "wait 2.5");
        Assert.True(Balls.gameObject.activeSelf);
        Assert.Equal(0, Pref("shopState"));
    }

    [Fact]
    public void BuyingSpendsSavesUnlocksThenEquips()
    {
        Game.StartWith("diamonds=1000");

        Open("call Shop ScrollRightButton", "wait 1.5", "call Shop ButtonUnlock");

        // Worked numbers: 1000 diamonds minus the 300 price leaves 700.
        Assert.Equal(700, Diamonds);
        Assert.Equal(new[] { 1, 0 }, new[] { Pref("ballUnlocked1"), Pref("canShowBallShopTutorial") });
        Assert.Equal("Stripped Ball", Shop.LastUnlockedBallName());
        Assert.False(Shop.scrollersPaddles[0, 1].activeSelf);
        // The menu preview still shows the old ball until the unlock sequence finishes and equips
        // ball 1 after the 2.5 wait.
        Assert.Equal("Ball0", Ball(Shop.menuPlayerPreview));

        Game.Run("wait 2.5");
        Assert.Equal(1, Pref("equippedBallID"));
        Assert.Equal("Ball1", Ball(Shop.menuPlayerPreview));
    }

    [Fact]
    public void ShopButtonsAreIgnoredWhileUnlockAnimationPlays()
    {
        // shopState=1 opens on the hats tab. Every call after the first ButtonUnlock comes during
        // its animation and must be ignored.
        Game.StartWith("diamonds=2000", "shopState=1");

        Open("call Shop ScrollRightButton", "wait 1.5", "call Shop ButtonUnlock",
            "call Shop ScrollRightButton", "call Shop ButtonUnlock", "call Shop ButtonEquip", "call Shop ShowBallsShop", "wait 1");

        // Only one purchase happened: 2000 minus 500 left means hat 1 cost 1500. The slider, tab
        // and board are all unchanged.
        Assert.Equal(500, Diamonds);
        Assert.Equal(Board.shop, Current);
        Assert.Equal(1, Hats.GetTargetIndex());
        Assert.True(Hats.gameObject.activeSelf);
        Assert.Equal(new[] { 0, 1, 0 }, new[] { Pref("equippedHatID"), Pref("hatUnlocked1"), Pref("canShowHatsShopTutorial") });
        Assert.Equal("Baseball Cap", Shop.LastUnlockedHatName());
        Assert.False(Shop.scrollersPaddles[1, 1].activeSelf);

        // Once the animation ends, the hat is equipped and scrolling works again.
        Game.Run("wait 1.5", "call Shop ScrollRightButton");
        Assert.Equal(1, Pref("equippedHatID"));
        Assert.Equal(2, Hats.GetTargetIndex());
    }

    [Fact]
    public void UnlockWithoutDiamondsOpensDiamondShopAndComesBackToItem()
    {
        Game.Start();

        Open("call Shop ScrollRightButton", "wait 1.5", "call Shop ButtonUnlock");
        // With default prefs, Unlock goes to the diamond shop instead of buying. Back then returns
        // to the same item, still locked.
        Assert.Equal(Board.diamondShop, Current);

        Game.Run("call GameManager BackButton", "wait 2");
        Assert.Equal(Board.shop, Current);
        Assert.Equal("Stripped Ball", Shop.objectName.text);
        Assert.True(Shop.buttonUnlock.isShown);
    }

    [Fact]
    public void EquipFollowsMenuPreviewAndUnequipTakesHatOff()
    {
        Game.StartWith("ballUnlocked1=1", "hatUnlocked1=1");

        Open("call Shop ScrollRightButton", "wait 1.5", "call Shop ButtonEquip");
        Assert.Equal(1, Pref("equippedBallID"));
        Assert.Equal("Ball1", Ball(Shop.menuPlayerPreview));

        Game.Run("call Shop ShowHatsShop", "wait 2.5", "call Shop ScrollRightButton", "wait 1.5", "call Shop ButtonEquip", "wait 0.15");
        // This is checked only 0.15 after Equip, while the hat's local y is above 0.1.
        Assert.True(Shop.hat.transform.localPosition.y > 0.1f);
        Assert.Equal(1, Pref("equippedHatID"));
        Assert.Equal(0, Hat(Shop.menuPlayerPreview));

        Game.Run("call Shop ButtonUnequipHat", "wait 1");
        Assert.Equal(0, Pref("equippedHatID"));
        // Unequip clears both previews, and Equip then shows again for hat 1.
        Assert.Equal(new[] { -1, -1 }, new[] { Hat(Shop.menuPlayerPreview), Hat(Shop.shopPlayerPreview) });
        Assert.Equal("no hat", Shop.objectName.text);
        Assert.Equal(new[] { false, true, false }, Buttons);
    }

    [Fact]
    public void FiguresForTheGameReadSavedItems()
    {
        Game.StartWith("ballUnlocked1=1", "ballUnlocked13=1", "hatUnlocked2=1", "equippedBallID=13", "equippedHatID=2", "diamonds=3000");

        // Spend for balls is 2300: the 300 for ball 1 plus 2000 for ball 13.
        Assert.Equal(new[] { 2, 1, 2300, 2000, 27, 5, 3, 5 }, new[]
        {
            Shop.GetUnlockedBallsCount(), Shop.GetUnlockedHatsCount(), Shop.TotalSpendForBalls(), Shop.TotalSpendForHats(),
            Shop.GetAvailableBallsCount(), Shop.GetAvailableHatsCount(), Shop.GetCurrentBall(), Shop.GetCurrentEquippedHat()
        });
        Assert.Equal(new[] { "Hypno Ball", "In the Army" }, new[] { Shop.CurrentBallName(), Shop.CurrentHatName() });
    }

    [Fact]
    public void SwitchingTabsReturnsSliderFromLockedItemToEquippedOne()
    {
        Game.StartWith("ballUnlocked13=1", "hatUnlocked13=1", "equippedBallID=13");
        // Ten left scrolls from equipped ball 13 land on 13 - 10 = 3.
        Open(Enumerable.Repeat("call Shop ScrollLeftButton", 10).Append("wait 1.5").ToArray());
        Assert.Equal(3, Balls.GetTargetIndex());
        Game.Run("call Shop ShowHatsShop", "wait 2.5", "call Shop ScrollRightButton", "call Shop ScrollRightButton",
            "call Shop ScrollRightButton", "wait 1.5", "call Shop ShowBallsShop", "wait 2.5");

        // Switching back resets each slider to its equipped item. The balls slider returns to 13,
        // and the hats slider returns to 0 because no hat is equipped even though hat 13 is
        // unlocked.
        Assert.Equal(new[] { 13, 0 }, new[] { Balls.GetTargetIndex(), Hats.GetTargetIndex() });
        Assert.Equal("Hypno Ball", Shop.objectName.text);
        Assert.False(Shop.buttonUnlock.isShown);
    }

    [Fact]
    public void TutorialShowsBallsThenHatsThenGoesToShopOverLevelSelect()
    {
        Game.StartWith("diamonds=1000");

        Assert.True(Tutorial.CanShow());
        Game.Run("call ShopTutorialController Show");
        Assert.Equal(Board.shopTutorial, Current);
        Assert.True(Tutorial.ballsObj.activeSelf && !Tutorial.hatsObj.activeSelf);

        Game.Run("call ShopTutorialController Show");
        Assert.True(Tutorial.hatsObj.activeSelf && !Tutorial.ballsObj.activeSelf);

        Game.Run("call ShopTutorialController Show");
        // A third Show after both tutorials is expected to log an assertion error.
        Assert.Contains("assertion error", Game.Log.ToString());

        Game.Run("call ShopTutorialController OkButton", "wait 2");
        Assert.Equal(Board.shop, Current);
        // Because the tutorial was opened over level select, Back from the shop returns there.
        Game.Run("call GameManager BackButton");
        Assert.Equal(Board.levelSelect, Current);
    }

    [Theory]
    [InlineData(600, 1, 1, "BallsTutorial")]
    [InlineData(300, 1, 1, null)]
    [InlineData(3000, 0, 1, "HatsTutorial")]
    [InlineData(3000, 0, 0, null)]
    public void LeavingLevelShowsTutorialOnlyWhenItCanShow(int diamonds, int balls, int hats, string shown)
    {
        // The first two cases differ only in diamonds, pinning that 600 shows the balls tutorial
        // and 300 shows nothing. The last two check that the hats tutorial follows its own flag
        // once the balls flag is 0.
        Game.StartWith("diamonds=" + diamonds, "canShowBallShopTutorial=" + balls, "canShowHatsShopTutorial=" + hats);

        // The level is started and then left, so that ShowLevelsBoard decides between level select
        // and the tutorial.
        Game.Run("call LevelManager StartLevelButtonPressed 0", "wait 3", "call LevelManager StartLevelGameplay", "call GameManager ShowLevelsBoard");

        Assert.Equal(shown == null ? Board.levelSelect : Board.shopTutorial, Current);
        if (shown != null)
            Assert.Equal(shown, new[] { Tutorial.ballsObj, Tutorial.hatsObj }.Single(o => o.activeSelf).name);
    }
}
