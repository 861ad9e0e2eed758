using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensLevelSelectAndDrawsFourSavedMissions()
    {
        Game.Start();

        Assert.Equal(BoardManager.Board.levelSelect, BoardManager.Instance.currentBoard);
        Assert.Equal(4, MissionsManager.Instance.currentActiveMissions.Length);
        Assert.All(MissionsManager.Instance.currentActiveMissions, Assert.NotNull);
        Assert.Equal(4, PlayerPrefs.GetString("missionsData", "").Split('|').Length - 1);
        Assert.Contains("3. ", Game.Log.ToString());
    }
}
