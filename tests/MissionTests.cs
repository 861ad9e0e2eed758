/*
 * Tests MissionsManager: drawing missions and their values, counters that complete them, rewards,
 * the chest, player level and diamonds. Most tests seed prefs with Game.StartWith, often with a
 * missionsData value that Missions joins from four semicolon-separated records. They then call the
 * manager directly or through Game.Run and check the active missions in A, the saved prefs and the
 * board texts. Data rebuilds the saved form from the live missions, so comparing it with Saved
 * checks that memory and prefs agree.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// As the tests below read them, record fields are type, trigger value, isDone, isCollected,
    /// level ID (-1 where no level applies) and counter; the last field is the skipped flag.
    /// </summary>
    const string Progress = "0;20;False;False;0;0;0;1;False|";
    const string Crowns = "1;3;False;False;1;0;0;0;False|";
    const string Turns = "4;60;False;False;-1;0;1;1;False|";
    const string Jumps = "9;5;False;False;-1;0;1;1;False|";

    static MissionsManager M => MissionsManager.Instance;
    static MissionsManager.ActiveMission[] A => M.currentActiveMissions;
    static MissionsBoardController Board => M.missionBoardController;
    static string Saved => PlayerPrefs.GetString("missionsData", "");
    static string Data => string.Concat(A.Select(m => m.GetDataString() + "|"));

    /// <summary>
    /// Marks a record done by replacing its False;False pair with True and the given collected
    /// flag; each record here holds that pair only once.
    /// </summary>
    static string Done(string mission, string collected = "False") => mission.Replace("False;False", "True;" + collected);

    static string Missions(params string[] missions) => "missionsData=" + string.Concat(missions);

    [Fact]
    public void FirstStartDrawsFourMissionsAndTheNextStartRestoresThem()
    {
        Game.Start();
        string saved = Saved;

        // A first start draws one mission each of types 0 and 3, plus two distinct types from 4 to
        // 8, and saves them at once.
        Assert.Equal(new[] { 0, 3 }, A.Select(m => (int)m.type).Where(t => t < 4).OrderBy(t => t));
        int[] globals = A.Select(m => (int)m.type).Where(t => t >= 4).ToArray();
        Assert.True(globals.Distinct().Count() == 2 && globals.Max() < 9);
        Assert.Equal(Data, saved);
        Assert.Contains("3. ", Game.Log.ToString());

        // Restarting on the kept prefs restores the same four missions without drawing values
        // again, so no GetMissionValue line is logged.
        Game.Start(keepPrefs: true);

        Assert.Equal(saved, Data);
        Assert.DoesNotContain("GetMissionValue", Game.Log.ToString());
    }

    [Theory]
    [InlineData("levelProgress_meadow=100", "4|5|6|", "1,3,7,8")]
    [InlineData("levelUnlocked_castle=1;levelMaxCombo_meadow=100", "4|5|6|7|", "0,3,8,9")]
    [InlineData("levelUnlocked_desert=1", "4|5|6|7|", "0,3,8,10")]
    public void DrawFollowsProgressCombosUnlocksAndTheLastSet(string levels, string lastUsed, string types)
    {
        // Meadow at 100 progress makes a type 1 mission appear instead of type 0. Types in
        // lastUsedMissions are avoided among the global ones, and unlocking castle or desert lets
        // types 9 or 10 appear. The combo mission must name an unlocked level without a perfect
        // combo. After sorting, the types past the first two are saved back as lastUsedMissions.
        Game.StartWith((levels + ";lastUsedMissions=" + lastUsed).Split(';'));

        Assert.Equal(types, string.Join(",", A.Select(m => (int)m.type).OrderBy(t => t)));
        int comboLevel = A.Single(m => m.type == MissionsManager.MissionType.Make_at_least_combo_Y_in_level_X).levelID;
        Assert.True(GameDataManager.Instance.IsLevelUnlocked(comboLevel) && !GameDataManager.Instance.IsLevelPerfectCombo(comboLevel));
        Assert.Equal(types.Split(',').Skip(2).OrderBy(t => t), PlayerPrefs.GetString("lastUsedMissions", "").Split('|').Where(t => t != "").OrderBy(t => t));
    }

    [Theory]
    [InlineData("missionValueIndex4=9;missionValueIndex8=2", "20,100,700,20", "missionValueIndex4", 10)]
    [InlineData("levelProgress_meadow=55", "60,100,60,5", "missionValueIndex0level0", 3)]
    [InlineData("missionValueIndex0level0=4", "100,100,60,5", "missionValueIndex0level0", 4)]
    [InlineData("levelProgress_meadow=100", "3,100,60,5", "missionValueIndex1level0", 0)]
    public void DrawnValuesComeFromTheTablesAndExtrapolate(string prefs, string values, string indexKey, int index)
    {
        // Trigger values are listed in type order. The named index pref shows the table step
        // reached: a saved index 9 for type 4 becomes 10 and yields 700. Meadow at 55 progress
        // sets step 3 with target 60, and a saved step 4 gives 100.
        Game.StartWith((prefs + ";lastUsedMissions=5|6|7|;levelMaxCombo_meadow=90").Split(';'));

        Assert.Equal(values, string.Join(",", A.OrderBy(m => m.type).Select(m => m.triggerValue)));
        Assert.Equal(index, PlayerPrefs.GetInt(indexKey, 0));
    }

    [Fact]
    public void CountersCompleteMissionsAndAllDoneMakesTheChestWait()
    {
        Game.StartWith("exp=500", Missions(Progress, Done(Crowns), Turns, Jumps));

        // Turns add up, and 30 plus 40 finishes the 60 target with the counter held at 60. Setting
        // jumps to 5 finishes that mission, and the notification names the last finished one. Exp
        // stays at 500 because completion grants nothing.
        Game.Run("call MissionsManager AddMissionCounter turn 30", "call MissionsManager AddMissionCounter turn 40", "call MissionsManager SetMissionCounter jump 5");
        Assert.Equal((true, 60, true, 5), (A[2].isDone, A[2].counter, A[3].isDone, A[3].counter));
        Assert.Equal("Make 5 jumps", Board.notificationText.text);
        Assert.Contains("MissionSystem_done:Make_X_turns_in_total:60:-1", Game.Log.ToString());
        Assert.Contains("4;60;True;False;-1;60;1;1;False|9;5;True", Saved);
        Assert.Equal(500, PlayerPrefs.GetInt("exp", 0));
        Assert.False(M.WaitingForOpenChest);

        // Reaching 25 percent in level 0 finishes the 20 percent mission, with its counter held at
        // 20. All four are then done, so the chest waits, and this survives a restart.
        Game.Run("call LevelManager StartLevelButtonPressed 0", "wait 3", "call MissionsManager SetMissionCounter finishPercent 25");
        Assert.Equal((true, 20), (A[0].isDone, A[0].counter));
        Assert.True(M.WaitingForOpenChest);

        Game.Start(keepPrefs: true);
        Assert.True(M.WaitingForOpenChest);
    }

    /// <summary>
    /// Rows: crowns 4 against target 3 stays open and holds 4, while crowns 3 completes. A tabBad
    /// of 3 on a stored counter of 9 completes and holds the target 5. Progress in level 1 ignores
    /// a counter sent in level 0, and tapPerfect leaves the type 8 mission unchanged.
    /// </summary>
    [Theory]
    [InlineData("1;3;False;False;0;0;0;0;False|", "crowns", 4, false, 4)]
    [InlineData("1;3;False;False;0;0;0;0;False|", "crowns", 3, true, 3)]
    [InlineData("7;5;False;False;-1;9;1;2;False|", "tabBad", 3, true, 5)]
    [InlineData("0;20;False;False;1;0;0;1;False|", "finishPercent", 25, false, 0)]
    [InlineData("8;5;False;False;-1;0;1;1;False|", "tapPerfect", 5, false, 0)]
    public void CounterFollowsTriggerTypeLevelAndCounterType(string mission, string counter, int value, bool done, int held)
    {
        Game.StartWith(Missions(mission, mission, mission, mission));
        // Level 0 is set as current so the level-tied missions are matched against it.
        GameManager.Instance.currentLevelID = 0;

        Game.Run("call MissionsManager SetMissionCounter " + counter + " " + value);

        Assert.All(A, m => Assert.Equal((done, held), (m.isDone, m.counter)));
        Assert.Equal(done, M.WaitingForOpenChest);
    }

    [Fact]
    public void CollectGivesExpAndDiamondsAndUpdatesFramesAndIcons()
    {
        Game.StartWith("exp=250", "diamonds=10", Missions(Done(Progress), Crowns, Done(Turns), Jumps));

        // Collecting mission 0 adds 100 exp, 250 to 350, and 25 diamonds, 10 to 35. Done Turns
        // remains as the single uncollected mission, and both the board and game over frames show
        // it collected.
        Game.Run("call MissionsManager CollectMission 0");

        Assert.Equal((true, 350, 35, "35", "1"), (A[0].isCollected, M.ExperiencePoints, Board.Diamonds, Board.diamondsText.text, Board.uncollectedCountText.text));
        Assert.True(Board.missionFrames[0].collectedObj.activeSelf && Board.gameOverMissionFrames[0].collectedObj.activeSelf);
    }

    [Fact]
    public void NewSetStepsBackTheValuesOfUnfinishedMissions()
    {
        Game.StartWith("lastUsedMissions=4|9|", "missionValueIndex0level0=1", "missionValueIndex4=3", "missionValueIndex9=1",
            Missions(Progress, Done("3;100;False;False;0;100;0;1;False|"), "4;240;False;False;-1;0;1;1;False|", Done(Jumps)));

        // Unfinished type 4 steps its value index back from 3 to 2, while type 9, which was done,
        // stays at 1. The new type 0 mission takes value 20 from step 1. The failed turns mission
        // is logged, and the new set has no type 4 or 9 and nothing done.
        M.GenerateNewMissions();

        Assert.Equal((2, 1), (PlayerPrefs.GetInt("missionValueIndex4", 0), PlayerPrefs.GetInt("missionValueIndex9", 0)));
        Assert.Equal(20, A.Single(m => m.type == 0).triggerValue);
        Assert.DoesNotContain(A, m => (int)m.type == 4 || (int)m.type == 9 || m.isDone);
        Assert.Contains("MissionSystem_fail:Make_X_turns_in_total:240:-1", Game.Log.ToString());
        Assert.Equal(Data, Saved);
    }

    [Fact]
    public void SkipButtonPlaysAVideoThenSkipsTheMissionWithoutReward()
    {
        Game.StartWith("diamonds=10", Missions(Done(Progress), Done(Crowns), Done(Turns), Jumps));

        // During the video the canvas moves to display 1 and the mission stays open. After about
        // three seconds the display returns to 0 and the mission is done and skipped with no
        // diamonds. That leaves three uncollected missions and the chest waiting.
        Game.Run("call MissionFrame@Mission3 SkipButton", "wait 1");
        Assert.Equal("Make 5 jumps", M.GetMissionToUnlockByVideoAdName());
        Assert.Equal(1, Commands.Get("BoardManager", "canvas.targetDisplay"));
        Assert.False(A[3].isDone);

        Game.Run("wait 2.1");
        Assert.Equal(0, Commands.Get("BoardManager", "canvas.targetDisplay"));
        Assert.True(A[3].isDone && A[3].isSkipped && M.WaitingForOpenChest);
        Assert.Equal((10, 3), (Board.Diamonds, M.UncollectedMissionsCount));
        Assert.EndsWith("9;5;True;False;-1;0;1;1;True|", Saved);
    }

    [Fact]
    public void ChestButtonGivesItsRewardOnce()
    {
        Game.StartWith("chestToOpen=1", "diamonds=10", "exp=950", Missions(Progress, Crowns, Turns, Jumps));
        // The particles must start near this position: after the burst their y must lie between
        // 3.8 and 4.
        Board.openChestParticlesTransform.position = new Vector3(3f, 4f, 0f);

        // Opening the saved chest adds 100 diamonds and 100 exp, hides the chest and emits 100
        // diamond particles; a second press changes nothing.
        Game.Run("call MissionsBoardController ChestButton");
        Assert.Equal((110, 1050, false, false), (Board.Diamonds, M.ExperiencePoints, M.WaitingForOpenChest, Board.chestObj.activeSelf));
        Assert.Equal(100, ParticlesManager.Instance.diamondsParticles.particleCount);
        Assert.InRange(ParticlesManager.Instance.diamondsParticles.transform.position.y, 3.8f, 4f);

        Game.Run("call MissionsBoardController ChestButton");
        Assert.Equal((110, 1050), (Board.Diamonds, M.ExperiencePoints));
    }

    [Fact]
    public void UncollectedRewardsGoToTheDiamonds()
    {
        Game.StartWith("diamonds=10", Missions(Done(Progress), Done(Crowns, "True"), "4;60;True;False;-1;0;1;1;True|", Jumps));

        // Only done missions that are neither collected nor skipped pay out, so 10 becomes 35 from
        // Progress alone: Crowns is collected, Turns is skipped and Jumps is open.
        M.AddUncollectedMissionsReward();

        Assert.Equal(35, Board.Diamonds);
    }

    [Fact]
    public void PlayerLevelAndExpFollowSavedExp()
    {
        Game.Start();
        Assert.Equal("1", Board.playerLevelText.text);

        Game.StartWith("exp=950", "playerLevel=3");
        // At 950 exp and level 3, 150 exp since the last level-up plus 250 to the next make a span
        // of 400, so progress is 150/400 = 0.375; at 1300 exp it reaches 1.
        Assert.Equal((3, 0.375f, 150, 250), (M.PlayerLevel, M.PlayerLevelUpProgres, M.ExpSinceLastLevelUp, M.ExpToNextLevelUp));
        M.ExperiencePoints = 1300;
        Assert.Equal(1f, M.PlayerLevelUpProgres);

        bool raised = false;
        M.OnPlayerLevelUp += () => raised = true;
        Game.Run("call MissionsManager InvokeLevelUpEvent");
        Assert.True(raised);
    }

    [Fact]
    public void DiamondPacksOpenTheStoreVideoGivesTenAndMoneyIsSpent()
    {
        Game.StartWith("diamonds=10");

        // The three pack buys each log a store URL. The video's 10 diamonds arrive between 2.9 and
        // 3.1 s, and HasMoney holds for an amount equal to the balance.
        Game.Run("call MissionsManager BuySmallDiamondsPack", "call MissionsManager BuyMediumDiamondsPack", "call MissionsManager BuyBigDiamondsPack", "call MissionsManager BuyDiamondsForVideo", "wait 2.9");
        Assert.Equal(3, Game.Log.ToString().Split("OpenURL market://details?id=").Length - 1);
        Assert.Equal(10, Board.Diamonds);

        Game.Run("wait 0.2");
        Assert.Equal(20, Board.Diamonds);
        Assert.True(M.HasMoney(20) && !M.HasMoney(21));

        // SpendMoney must both save the new balance and show it on the board.
        M.SpendMoney(5);
        Assert.Equal((15, "15"), (PlayerPrefs.GetInt("diamonds", 0), Board.diamondsText.text));
    }

    [Fact]
    public void DescriptionsAndProgressFillInLevelAndValue()
    {
        // Level field 1 names Castle, and counter 5 of 20 gives progress 25 and "5/20"; the crowns
        // mission reports 0 and an empty progress string.
        Game.StartWith(Missions("0;20;False;False;1;5;0;1;False|", Crowns, Turns, Jumps));

        string text = "Get to 20% in \"Castle\"";
        Assert.Equal((text, text, 25, "5/20"), (A[0].GetDescription(), A[0].GetTranslatedDescription(), A[0].GetMissionProgress(), A[0].GetMissionProgressString()));
        Assert.Equal(("Get 3 crowns in \"Castle\"", 0, ""), (A[1].GetTranslatedDescription(), A[1].GetMissionProgress(), A[1].GetMissionProgressString()));
        Assert.Equal("Make 60 turns", Board.missionFrames[2].descriptionText.text);
    }

    [Fact]
    public void BrokenSavedMissionKeepsTheFieldsReadBeforeTheError()
    {
        // The isCollected field "x" fails to parse. Fields read before it keep their values,
        // isCollected is false and the exception is logged.
        Game.StartWith(Missions("9;5;True;x;2;7;1;1;False|", Crowns, Turns, Jumps));

        Assert.Equal((MissionsManager.MissionType.Make_X_jumps_in_total, 5, true, false), (A[0].type, A[0].triggerValue, A[0].isDone, A[0].isCollected));
        Assert.Contains("ActiveMission constructor Exception", Game.Log.ToString());
    }

    [Fact]
    public void ChestShowsOnTheMissionsBoardOnceAllAreDone()
    {
        Game.StartWith(Missions(Done(Progress), Done(Crowns), Done(Turns), Jumps));

        // Finishing the last mission before opening the missions board must make the board show
        // the chest.
        Game.Run("call MissionsManager AddMissionCounter jump 5", "call BoardManager SwitchBoard missions", "wait 1");

        Assert.True(Board.chestObj.activeSelf);
    }
}
