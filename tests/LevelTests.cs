/*
 * Covers LevelManager's level lookups, level loading, the look each level sets and the background
 * effects, using the same Game harness. Load writes a level's levelUnlocked pref under its
 * prefsSuffix, presses start for that id and waits three seconds for loading to finish; tests that
 * need a level in play call it before acting. Particles reads the BgParticlesManager particle
 * array through Commands.Get. Count tallies a text in the captured log and is used to check how
 * often scenes load or analytics events fire.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    static LevelManager Levels => LevelManager.Instance;

    static BgParticle[] Particles => (BgParticle[])Commands.Get("BgParticlesManager", "allParticles");

    static SpriteRenderer Rend(BgParticle p) => p.GetComponent<SpriteRenderer>();

    static bool Shown(BgParticle p) => Rend(p).enabled;

    /// <summary>
    /// Split gives one more piece than there are matches, so subtracting one yields the count; a
    /// text that never appears gives 0.
    /// </summary>
    static int Count(string text) => Game.Log.ToString().Split(text).Length - 1;

    static void Load(int id)
    {
        PlayerPrefs.SetInt("levelUnlocked" + Levels.GetLevelInfoWithID(id).prefsSuffix, 1);
        Game.Run("call LevelManager StartLevelButtonPressed " + id, "wait 3");
    }

    [Fact]
    public void LookupsByIndexIdAndNameRefuseUnknownOnes()
    {
        Game.Start();

        Assert.Equal("Ocean", Levels.GetLevelInfoWithIndex(3).levelName);
        // Index -1 and ID -1 fall back to the Lab entry rather than null. By contrast,
        // GetLevelIndexFromLevelID(-1) returns -1, and GetLevelName(-1) returns an empty name.
        Assert.Equal("Lab", Levels.GetLevelInfoWithIndex(-1).levelName);
        Assert.Equal("Lab", Levels.GetLevelInfoWithID(-1).levelName);
        Assert.Equal(2, Levels.GetLevelInfoWithName("Desert").indexOnList);
        Assert.Equal(5, Levels.GetLevelIDWithName("Jungle"));
        Assert.Equal(4, Levels.GetLevelIndexFromLevelID(4));
        Assert.Equal(-1, Levels.GetLevelIndexFromLevelID(-1));
        Assert.Equal("Caves", Levels.GetLevelName(4));
        Assert.Equal("", Levels.GetLevelName(-1));
        Assert.Equal("Jungle", Levels.GetTranslatedLevelName(5));
        Assert.Equal(6, Levels.LevelsCount);
        Assert.False(Levels.CanShowNextLevelButton());

        // An out-of-range index and unknown names return null or -1 and are logged. The two
        // lookups of Nope must leave two log lines.
        Assert.Null(Levels.GetLevelInfoWithIndex(9));
        Assert.Null(Levels.GetLevelInfoWithName("Nope"));
        Assert.Equal(-1, Levels.GetLevelIDWithName("Nope"));
        Assert.Contains("withIndex = 9", Game.Log.ToString());
        Assert.Equal(2, Count("levelName = Nope"));
    }

    [Fact]
    public void StartLevelLoadsItUnderTheFadePlane()
    {
        Game.Start();
        var fade = FadePlaneAndLoadingInfoControler.Instance;
        var look = SceneLookManager.Instance;
        var select = LevelSelectBoardController.Instance;
        var cam = CameraMove.Instance.gameCamera;
        var colours = GameColorManager.Instance.levelsDefaultColors[0];
        var bar = new List<float>();
        foreach (BgParticle p in Particles)
            p.transform.localScale = Vector3.one * 5f;

        Game.Run("call LevelManager StartLevelButtonPressed 0", "wait 0.1");
        Assert.Equal(BoardManager.Board.loading, BoardManager.Instance.currentBoard);
        // Steps one frame at a time, for at most 180 frames, until the board leaves loading. A
        // second start press at frame 50 must not load the scene again, which the single
        // LevelMeadow load count checks.
        for (int i = 0; i < 180 && BoardManager.Instance.currentBoard == BoardManager.Board.loading; i++)
        {
            if (i == 50)
                Game.Run("call LevelManager StartLevelButtonPressed 0");
            Commands.RunSeconds(Commands.FrameTime);
            // While the progress bar is visible, its x scale is sampled and the fade plane must be
            // fully opaque, so the level loads out of sight.
            if (fade.progressBarObj.activeSelf)
            {
                bar.Add(fade.progressBar.localScale.x);
                Assert.Equal(1f, fade.plane.color.a);
            }
        }

        Assert.Equal(BoardManager.Board.gameplay, BoardManager.Instance.currentBoard);
        // The samples must number more than two, start below 1, end at exactly 1 and never
        // decrease.
        Assert.True(bar.Count > 2 && bar[0] < 1f && bar[^1] == 1f);
        Assert.Equal(bar.OrderBy(x => x), bar);
        // After loading, the 3D menu object is hidden and faded to alpha 0. The camera clears to a
        // solid colour at the first brick offset, and the bricks use level 0's default colours and
        // the Meadow shader.
        Assert.False(select.whole3DObject.activeSelf);
        Assert.Equal(0f, select.whole3DMaterial.color.a);
        Assert.Equal(1, Count("[SceneManager] scene LevelMeadow loaded"));
        Assert.Equal(CameraClearFlags.SolidColor, cam.clearFlags);
        Assert.Equal(CameraMove.Instance.firstBrickOffset, cam.transform.position);
        Assert.Equal(colours.brickColor, look.defaultBrickMaterialInstance.color);
        Assert.Equal(colours.disabledBrickColor, look.disabledBrickMaterialInstance.color);
        Assert.Equal("Bricks/Meadow", look.disabledBrickMaterialInstance.shader.name);
        Assert.False(look.bgCamera.gameObject.activeSelf);
        Assert.All(Particles, p =>
        {
            Assert.Equal("MeadowParticle", Rend(p).sprite.name);
            Assert.InRange(p.transform.localScale.x, 0.5f, 1f);
        });

        // One second later the fade plane is off, and level_start has been logged only once
        // despite the repeated press.
        Game.Run("wait 1");
        Assert.False(fade.plane.enabled);
        Assert.Equal(1, Count("level_start:Meadow"));
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(0, true)]
    public void StartLevelRefusesLockedOrBlocked(int id, bool block)
    {
        Game.Start();
        // On fresh prefs level 2 is locked, while level 0 opens but is stopped here by the global
        // button block. Either way the board stays on level select and no level_start is logged.
        GameManager.blockButtons = block;

        Game.Run("call LevelManager StartLevelButtonPressed " + id, "wait 3");

        Assert.Equal(BoardManager.Board.levelSelect, BoardManager.Instance.currentBoard);
        Assert.Equal(0, Count("level_start"));
    }

    /// <summary>
    /// Each row gives a level id, the index into the colour tables, dark mode, the fog flag before
    /// loading, the flag expected after, and the expected fog start and end. Level 1 turns fog off.
    /// Dark mode on level 2 expects start 0 and end 200 instead of 12 and 80.
    /// </summary>
    [Theory]
    [InlineData(1, 1, false, true, false, 0f, 0f)]
    [InlineData(2, 2, false, false, true, 12f, 80f)]
    [InlineData(-1, 3, false, false, true, 5f, 50f)]
    [InlineData(2, 2, true, false, true, 0f, 200f)]
    public void LevelSetsLightFogAndBackground(int id, int colours, bool dark, bool fogBefore, bool fog, float start, float end)
    {
        Game.Start();
        var c = GameColorManager.Instance;
        GameManager.Instance.darkModeEnabled = GameManager.Instance.darkModeMaterialEnabled = dark;
        // Setting the fog flag beforehand shows that loading writes it instead of keeping the old
        // value.
        RenderSettings.fog = fogBefore;

        Load(id);

        // Dark mode makes both the fog and the camera background black, while ambient light still
        // comes from the level's colour entry.
        Color fogColor = dark ? Color.black : c.fogColors[colours];
        Assert.Equal(c.ambientColors[colours], RenderSettings.ambientLight);
        Assert.Equal(fogColor, RenderSettings.fogColor);
        Assert.Equal(fogColor, CameraMove.Instance.gameCamera.backgroundColor);
        Assert.Equal(fog, RenderSettings.fog);
        if (fog)
            Assert.Equal((start, end), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
        Assert.Equal(Levels.GetLevelInfoWithID(id).brickShader, SceneLookManager.Instance.defaultBrickMaterialInstance.shader);
    }

    [Theory]
    [InlineData(3, null, "caustic2", 0.02f)]
    [InlineData(4, null, null, 1f)]
    [InlineData(5, "lod", null, 1f)]
    public void OnlyLevels3And5GetTextures(int id, string main, string caustic, float scale)
    {
        Game.Start();
        // Loading level 5 first and returning to the menu leaves level 5's main texture on the
        // brick material. Each next load must therefore set or clear it: level 3 gets only a
        // caustic texture at scale 0.02, level 4 gets none, and level 5 gets its main texture
        // back.
        Load(5);
        Game.Run("call GameManager ShowLevelsBoard", "wait 1");

        Load(id);

        Material brick = SceneLookManager.Instance.defaultBrickMaterialInstance;
        Assert.Equal(main, brick.mainTexture?.name);
        Assert.Equal(caustic, brick.GetTexture("_CausticTex")?.name);
        Assert.Equal(new Vector2(scale, scale), brick.GetTextureScale("_CausticTex"));
    }

    [Fact]
    public void ReloadAndNextLevel()
    {
        Game.Start();
        Load(0);

        // Reloading logs level_start a second time, but the funnel event must stay at one.
        Game.Run("call LevelManager ReloadLevel", "wait 3");
        Assert.Equal(2, Count("level_start:Meadow"));
        Assert.Equal(1, Count("LEVEL_START_FUNNEL_X:Meadow"));
        Assert.True(Levels.CanShowNextLevelButton());

        // Next level from level 0 loads level 1, LevelCastle, exactly once; after level 5 no next
        // button may be offered.
        Game.Run("call LevelManager LoadNextLevel", "wait 3");
        Assert.Equal(1, GameManager.Instance.currentLevelID);
        Assert.Equal(1, Count("loading scene LevelCastle"));

        Load(5);
        Assert.False(Levels.CanShowNextLevelButton());
    }

    [Fact]
    public void GameplayStartsAndShowsParticlesOnFirstBeat()
    {
        Game.Start();
        Load(2);
        // Showing every particle first proves that starting gameplay hides them all and resets
        // their scale to 1.
        foreach (BgParticle p in Particles)
            p.Show();

        Game.Run("call LevelManager StartLevelGameplay");

        Assert.True(GameManager.Instance.IsPlaying);
        Assert.True(GameplayBoardController.Instance.gameplayPanel.activeSelf);
        Assert.All(Particles, p => Assert.Equal(Vector3.one, p.transform.localScale));
        Assert.DoesNotContain(Particles, Shown);
        // Particles must still be hidden 0.45 s after gameplay starts and all shown by 0.55 s.
        Game.Run("wait 0.45");
        Assert.DoesNotContain(Particles, Shown);
        Game.Run("wait 0.1");
        Assert.All(Particles, p => Assert.True(Shown(p)));
    }

    [Fact]
    public void GameplayWithoutEnergyShowsEnergyBoard()
    {
        Game.Start();
        Load(0);
        PlayerPrefs.SetInt("energy", 0);

        // With energy at 0, starting gameplay must open the energy board instead of playing;
        // particles stay hidden and no progress marker is active.
        Game.Run("call LevelManager StartLevelGameplay", "call LevelManager CancelLevelStart", "wait 1");

        Assert.Equal(BoardManager.Board.energy, BoardManager.Instance.currentBoard);
        Assert.False(GameManager.Instance.IsPlaying);
        Assert.DoesNotContain(Particles, Shown);
        Assert.All(GameplayProgressController.Instance.markers, m => Assert.False(m.activeSelf));
    }

    [Fact]
    public void LeavingALevelBringsTheMenuBack()
    {
        Game.Start();
        Load(0);
        int unloads = 0;
        // Counts OnLevelUnload calls so the test can require exactly one.
        Levels.OnLevelUnload += () => unloads++;
        // A paused flag and an offset player position are set so that returning to the menu must
        // reset both.
        GameManager.Instance.paused = true;
        PlayerMovingTowards.Instance.transform.localPosition = new Vector3(3f, 0f, 9f);

        Game.Run("call GameManager ShowLevelsBoard", "wait 1");

        Assert.Equal(1, Count("[SceneManager] scene LevelMeadow unloaded"));
        Assert.False(GameManager.Instance.paused);
        Assert.Equal(CameraClearFlags.Depth, CameraMove.Instance.gameCamera.clearFlags);
        Assert.Equal(Vector3.zero, PlayerMovingTowards.Instance.transform.localPosition);
        Assert.Equal(GameColorManager.Instance.menuAmbientColor, RenderSettings.ambientLight);
        Assert.True(SceneLookManager.Instance.bgCamera.gameObject.activeSelf);
        Assert.Equal(1, unloads);
        Assert.Equal(BoardManager.Board.levelSelect, BoardManager.Instance.currentBoard);
        Assert.True(LevelSelectBoardController.Instance.whole3DObject.activeSelf);
        Assert.False(FadePlaneAndLoadingInfoControler.Instance.plane.enabled);
    }

    [Fact]
    public void WhitePlaneFadesAndRestarts()
    {
        Game.Start();
        SpriteRenderer plane = BgParticlesManager.Instance.bgWhitePlaneRend;

        // After 0.25 s the alpha is still between 0.01 and 0.1. A second identical call jumps it
        // to between 0.4 and 0.5, and after another 1.2 s the plane is disabled at alpha 0.
        Game.Run("call BgParticlesManager ShowWhitePlane 0.5 8", "wait 0.25");
        Assert.True(plane.enabled);
        Assert.InRange(plane.color.a, 0.01f, 0.1f);

        Game.Run("call BgParticlesManager ShowWhitePlane 0.5 8");
        Assert.InRange(plane.color.a, 0.4f, 0.5f);
        Game.Run("wait 0.2");
        Assert.True(plane.enabled && plane.color.a > 0f);
        Game.Run("wait 1");
        Assert.False(plane.enabled);
        Assert.Equal(0f, plane.color.a);
    }
}
