/*
 * Creates the Main scene's objects: Load passes Build to EngineHost.LoadScene, and Build puts each
 * manager or controller on a new GameObject and fills the fields it needs. Boards come first, kept
 * in the board array indexed by BoardManager.Board, because most later widgets are parented under
 * a board. That parenting matters to Commands.Screen, which prints a text only if no BoardAnim
 * above it is hidden. Object names come from a prefix plus an index (e.g. Mission2Progress), and
 * every per-level table has one entry per LevelNames item, in the same order as levelsInfo.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Main scene, built in code as the unwritten scene file would: one object for each manager and
/// controller, with every field that the scripts read set.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Level order sets the level index: Meadow is 0, Jungle is 5. Its length sizes levelsInfo, the
    /// colour tables and the background sprite and scale arrays.
    /// </summary>
    public static readonly string[] LevelNames = { "Meadow", "Castle", "Desert", "Ocean", "Caves", "Jungle" };

    /// <summary>
    /// Build is handed over as the builder for the scene named LevelManager.mainSceneName, so
    /// nothing is created until EngineHost calls it.
    /// </summary>
    public static void Load()
    {
        EngineHost.LoadScene(LevelManager.mainSceneName, Build);
    }

    /// <summary>
    /// A null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Obj(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Each component gets its own new GameObject, named after the name argument.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Text defaults to empty, and Commands.Screen skips empty texts, so blank labels stay out of
    /// its output until code fills them.
    /// </summary>
    static Text NewText(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// Calls make with 0, 1, ... count-1 in that order, so element i is always make(i).
    /// </summary>
    static T[] Many<T>(int count, Func<int, T> make)
    {
        return Enumerable.Range(0, count).Select(make).ToArray();
    }

    /// <summary>
    /// For name "Mission" and index 2, this makes Mission2 with children Mission2Description,
    /// Mission2Progress, Mission2Done and Mission2Collected.
    /// </summary>
    static MissionFrame NewMissionFrame(string name, Transform parent, int index)
    {
        MissionFrame frame = Add<MissionFrame>(name + index, parent);
        frame.missionIndex = index;
        frame.descriptionText = NewText(name + index + "Description", frame.transform);
        frame.progressText = NewText(name + index + "Progress", frame.transform);
        frame.doneObj = Obj(name + index + "Done", frame.transform);
        frame.collectedObj = Obj(name + index + "Collected", frame.transform);
        return frame;
    }

    /// <summary>
    /// Both previews are given the same ballTextures array object, so they share textures rather
    /// than each holding a copy.
    /// </summary>
    static PlayerPreviewObject NewPreview(string name, Transform parent, Texture2D[] ballTextures)
    {
        PlayerPreviewObject preview = Add<PlayerPreviewObject>(name, parent);
        preview.ballMaterial = new Material(Shader.Find("Ball")) { name = name + "Ball" };
        preview.ballTextures = ballTextures;
        // 22 hat objects, Hat0 to Hat21, under the preview.
        preview.hats = Many(22, i => Obj(name + "Hat" + i, preview.transform));
        return preview;
    }

    static void Build()
    {
        // Boards, in BoardManager.Board order, on the canvas.
        var canvas = Add<Canvas>("Canvas");
        // Filled inside the Many callback below so later steps can parent objects by board, e.g.
        // board[(int)BoardManager.Board.shop].
        Transform[] board = new Transform[16];
        BoardAnim[] boards = Many(16, i =>
        {
            // The object name is the enum member's name, so slot i and BoardManager.Board value i
            // must match; 16 assumes the enum has exactly that many values.
            BoardAnim b = Add<BoardAnim>(((BoardManager.Board)i).ToString(), canvas.transform);
            // Only exit, pause and rateMe get true.
            b.dontHideOther = i == (int)BoardManager.Board.exit || i == (int)BoardManager.Board.pause || i == (int)BoardManager.Board.rateMe;
            GuiAnim panel = Add<GuiAnim>(b.name + "Panel", b.transform);
            // Panels hide 2000 units below and controls 400 below their shown positions.
            panel.hiddenPosition = new Vector3(0f, -2000f, 0f);
            GuiRectAnim controls = Add<GuiRectAnim>(b.name + "Controls", b.transform);
            controls.hiddenPosition = new Vector3(0f, -400f, 0f);
            b.guiAnims = new[] { panel };
            // Empty arrays rather than null, so code that loops over them finds nothing to
            // animate.
            b.guiRectAnims = new GuiRectAnim[0];
            b.guiImageAnims = new GuiImageAnim[0];
            b.controllsAnims = new[] { controls };
            board[i] = b.transform;
            return b;
        });
        // The manager sits on the canvas object itself and gets the boards array in enum order.
        BoardManager boardManager = canvas.gameObject.AddComponent<BoardManager>();
        boardManager.boards = boards;
        // One flag per board, all false.
        boardManager.showOver = new bool[16];

        // Always on screen: the diamonds, the player level, the missions icon and notifications.
        Transform hud = Obj("HUD", canvas.transform).transform;
        // The controller sits on its own root object while its widgets go under HUD, which has no
        // BoardAnim above it, so Screen prints these texts on every board.
        MissionsBoardController missionsBoard = Add<MissionsBoardController>("MissionsBoardController");
        missionsBoard.diamondsText = NewText("Diamonds", hud);
        missionsBoard.playerLevelText = NewText("PlayerLevel", hud);
        missionsBoard.uncollectedCountObj = Obj("UncollectedMissions", hud);
        // Nested under its object so that deactivating the object also hides the count.
        missionsBoard.uncollectedCountText = NewText("UncollectedMissionsCount", missionsBoard.uncollectedCountObj.transform);
        missionsBoard.notificationObj = Obj("MissionNotification", hud);
        missionsBoard.notificationText = NewText("MissionNotificationText", missionsBoard.notificationObj.transform);
        // Inactive objects are skipped by FindObjectsOfType(..., false), so the notification text
        // stays out of Screen until something activates it.
        missionsBoard.notificationObj.SetActive(false);
        Transform missions = board[(int)BoardManager.Board.missions];
        missionsBoard.chestObj = Obj("Chest", missions);
        missionsBoard.openChestParticlesTransform = Obj("ChestParticles", missions).transform;
        // Four frames each on the missions and game-over boards, with missionIndex 0 to 3.
        missionsBoard.missionFrames = Many(4, i => NewMissionFrame("Mission", missions, i));
        missionsBoard.gameOverMissionFrames = Many(4, i => NewMissionFrame("GameOverMission", board[(int)BoardManager.Board.gameOver], i));
        // MissionsManager reaches the board controller through this field;
        // DiamondShopController.UpdateBoard reads Diamonds by this path.
        Add<MissionsManager>("MissionsManager").missionBoardController = missionsBoard;

        GameOverBoard gameOverBoard = Add<GameOverBoard>("GameOverBoard", board[(int)BoardManager.Board.gameOver]);
        gameOverBoard.levelNameText = NewText("GameOverLevel", gameOverBoard.transform);
        gameOverBoard.progressText = NewText("GameOverProgress", gameOverBoard.transform);
        boardManager.gameOverBoard = gameOverBoard;

        EnergyManager energy = Add<EnergyManager>("EnergyManager");
        energy.energyText = NewText("Energy", board[(int)BoardManager.Board.energy]);
        Add<DiamondShopController>("DiamondShopController").diamondsText = NewText("DiamondShopDiamonds", board[(int)BoardManager.Board.diamondShop]);

        SettingsDebug settingsDebug = Add<SettingsDebug>("SettingsDebug", board[(int)BoardManager.Board.settings]);
        settingsDebug.popupObj = Obj("ClearPrefsPopup", settingsDebug.transform);
        // These two texts start filled, so they show whenever the settings board is shown.
        NewText("ClearPrefsQuestion", settingsDebug.popupObj.transform, "Delete all saved data?");
        settingsDebug.prefsClearedObj = Obj("PrefsCleared", settingsDebug.transform);
        NewText("PrefsClearedText", settingsDebug.prefsClearedObj.transform, "Prefs cleared");
        settingsDebug.enableDisableGUIButtonText = NewText("GUIButton", settingsDebug.transform, "GUI: on");
        // Settings reaches the debug panel through this field.
        Add<Settings>("Settings").settingsDebug = settingsDebug;

        GameplayBoardController gameplayBoard = Add<GameplayBoardController>("GameplayBoardController");
        gameplayBoard.startPanel = Obj("TapToStart", board[(int)BoardManager.Board.gameplay]);
        NewText("TapToStartText", gameplayBoard.startPanel.transform, "Tap to start");
        gameplayBoard.gameplayPanel = Obj("GameplayPanel", board[(int)BoardManager.Board.gameplay]);
        // Three markers, ProgressMarker0 to 2, under the gameplay panel.
        Add<GameplayProgressController>("GameplayProgressController").markers = Many(3, i => Obj("ProgressMarker" + i, gameplayBoard.gameplayPanel.transform));

        ShopTutorialController shopTutorial = Add<ShopTutorialController>("ShopTutorialController", board[(int)BoardManager.Board.shopTutorial]);
        shopTutorial.ballsObj = Obj("BallsTutorial", shopTutorial.transform);
        NewText("BallsTutorialText", shopTutorial.ballsObj.transform, "Unlock new balls in the shop!");
        shopTutorial.hatsObj = Obj("HatsTutorial", shopTutorial.transform);
        NewText("HatsTutorialText", shopTutorial.hatsObj.transform, "Unlock new hats in the shop!");
        shopTutorial.shopCounterNotificationTxt = NewText("ShopCounter", shopTutorial.transform);

        GameManager gameManager = Add<GameManager>("GameManager");
        gameManager.shopTutorialController = shopTutorial;

        // Levels: scenes, prefs suffixes, BPM, combos, fog and brick shaders.
        LevelManager levelManager = Add<LevelManager>("LevelManager");
        // Worked entry for i = 2: Desert, "_desert", LevelDesert, BPM 120, maxCombo 140, fog 12 to
        // 80, shader "Bricks/Desert". Castle (i = 1) gets fog 0 to 0.
        levelManager.levelsInfo = Many(LevelNames.Length, i => new LevelManager.LevelInfo
        {
            levelName = LevelNames[i],
            prefsSuffix = "_" + LevelNames[i].ToLowerInvariant(),
            sceneName = "Level" + LevelNames[i],
            indexOnList = i,
            BPM = 100 + 10 * i,
            maxCombo = 100 + 20 * i,
            fogDistanceStart = i == 1 ? 0 : 10 + i,
            fogDistanceEnd = i == 1 ? 0 : 60 + 10 * i,
            brickShader = Shader.Find("Bricks/" + LevelNames[i])
        });
        // A level kept apart from levelsInfo, with indexOnList -1 since it has no place in that
        // list.
        levelManager.levelsInDevelopement = new[]
        {
            new LevelManager.LevelInfo { levelName = "Lab", prefsSuffix = "_lab", sceneName = "LevelLab", indexOnList = -1, BPM = 120, maxCombo = 50, fogDistanceStart = 5, fogDistanceEnd = 50, brickShader = Shader.Find("Bricks/Lab") }
        };

        GameColorManager colors = Add<GameColorManager>("GameColorManager");
        // Entry i is for level i; Ocean (3) gets ambient (0.3, 0.5, 0.5) and fog (0.5, 0.3, 0.5).
        colors.ambientColors = Many(LevelNames.Length, i => new Color(0.1f * i, 0.5f, 0.5f));
        colors.fogColors = Many(LevelNames.Length, i => new Color(0.5f, 0.1f * i, 0.5f));
        // Level i's brick blue is 0.1·i, e.g. Jungle has brick (0.5, 0.5, 0.5) and disabled brick
        // (0.2, 0.2, 0.5).
        colors.levelsDefaultColors = Many(LevelNames.Length, i => new GameColorManager.ColorsDescription { brickColor = new Color(0.5f, 0.5f, 0.1f * i), disabledBrickColor = new Color(0.2f, 0.2f, 0.1f * i) });
        colors.menuAmbientColor = new Color(0.8f, 0.8f, 0.8f);

        CameraMove cameraMove = Add<CameraMove>("CameraMove");
        cameraMove.gameCamera = Add<Camera>("GameCamera");
        // SetPositionToFirstBrick places the camera at exactly this point, 5 up and 8 back from
        // the origin.
        cameraMove.firstBrickOffset = new Vector3(0f, 5f, -8f);

        SceneLookManager look = Add<SceneLookManager>("SceneLookManager");
        // Two materials from one shader, told apart only by name.
        look.defaultBrickMaterial = new Material(Shader.Find("Bricks/Default")) { name = "Brick" };
        look.disabledBrickMaterial = new Material(Shader.Find("Bricks/Default")) { name = "DisabledBrick" };
        look.bgCamera = Add<Camera>("BgCamera");

        // These components get no field values.
        Add<PlayerMovingTowards>("Player");
        Add<GameTimer>("GameTimer");
        Add<GameDataManager>("GameDataManager");
        Add<ExponeaManager>("ExponeaManager");
        Add<PluginsBinding>("PluginsBinding");

        SoundManager sound = Add<SoundManager>("SoundManager");
        // The AudioSource is on the SoundManager's own object.
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        // Clip i is named after SoundManager.Sound value i, so four clips cover values 0 to 3.
        sound.clips = Many(4, i => new AudioClip { name = ((SoundManager.Sound)i).ToString() });

        ParticlesManager particles = Add<ParticlesManager>("ParticlesManager");
        particles.particles = Add<ParticleSystem>("Particles");
        particles.diamondsParticles = Add<ParticleSystem>("DiamondsParticles");
        // Diamond particles aim at the HUD diamonds text made above.
        particles.diamondsAnimTarget = missionsBoard.diamondsText.transform;

        FadePlaneAndLoadingInfoControler fade = Add<FadePlaneAndLoadingInfoControler>("FadePlaneAndLoadingInfoControler");
        fade.plane = Add<SpriteRenderer>("FadePlane");
        // The plane starts fully transparent and disabled; FadeCor starts from this alpha, so the
        // first fade-in runs from 0 to 1.
        fade.plane.color = new Color(0f, 0f, 0f, 0f);
        fade.plane.enabled = false;
        // The bar's parent is the canvas; progressBar is its fill child, which ShowProgress scales
        // along x.
        fade.progressBarObj = Obj("LoadingBar", canvas.transform);
        fade.progressBar = Obj("LoadingBarFill", fade.progressBarObj.transform).transform;
        fade.progressBarObj.SetActive(false);

        LevelSelectBoardController levelSelect = Add<LevelSelectBoardController>("LevelSelectBoardController");
        // A null parent puts this object at the scene root.
        levelSelect.whole3DObject = Obj("LevelSelect3D", null);
        levelSelect.whole3DMaterial = new Material(Shader.Find("Menu/Levels")) { name = "LevelSelect" };

        // Background particles: one a level for sprites and scales.
        BgParticlesManager bg = Add<BgParticlesManager>("BgParticlesManager");
        bg.enableBgParticles = true;
        // The template particle sits under its own root object, BgParticles.
        bg.firstParticle = Obj("BgParticle", Obj("BgParticles", null).transform);
        // The SpriteRenderer goes on before BgParticle, whose Awake fetches it with GetComponent.
        bg.firstParticle.AddComponent<SpriteRenderer>();
        bg.firstParticle.AddComponent<BgParticle>();
        bg.fromPos = new Vector2(-5f, -3f);
        bg.toPos = new Vector2(5f, 3f);
        bg.gameplayCamera = cameraMove.gameCamera;
        bg.bgWhitePlaneRend = Add<SpriteRenderer>("BgWhitePlane");
        bg.sprites = Many(LevelNames.Length, i => new Sprite { name = LevelNames[i] + "Particle" });
        // Level i's scales run from 0.5 + 0.1·i to 1 + 0.2·i, e.g. Meadow 0.5 to 1, Jungle 1.0 to
        // 2.0.
        bg.minScales = Many(LevelNames.Length, i => 0.5f + 0.1f * i);
        bg.maxScales = Many(LevelNames.Length, i => 1f + 0.2f * i);

        // The shop: its camera, two scrollers (30 balls, 23 hats), previews and buttons.
        Transform shopBoard = board[(int)BoardManager.Board.shop];
        Shop shop = Add<Shop>("Shop");
        shop.cameraTrans = Add<Camera>("ShopCamera").transform;
        // The shop camera starts 10 units back; cameraHidePos is 10 units above that.
        shop.cameraTrans.localPosition = new Vector3(0f, 0f, -10f);
        shop.cameraHidePos = new Vector3(0f, 10f, -10f);
        // Scroller 0 is balls (30 items) and scroller 1 is hats (23 items). The tab highlights and
        // dots below follow the same balls-then-hats order.
        shop.scrollers = new[] { 30, 23 }.Select((count, s) =>
        {
            Scroller scroller = Add<Scroller>(s == 0 ? "BallsScroller" : "HatsScroller", shop.transform);
            scroller.itemsCount = count;
            // Items are 1.5 apart, so the last hat (index 22) is at 33.
            scroller.pozycje = Many(count, i => 1.5f * i);
            return scroller;
        }).ToArray();
        shop.buttonHighlights = new[] { Add<GuiRectAnim>("BallsTabHighlight", shopBoard), Add<GuiRectAnim>("HatsTabHighlight", shopBoard) };
        shop.dotsForSlider = new[] { Obj("BallsDots", shopBoard), Obj("HatsDots", shopBoard) };
        // One 64×64 texture per ball, matching the balls scroller's 30 items.
        Texture2D[] ballTextures = Many(30, i => new Texture2D(64, 64) { name = "Ball" + i });
        shop.shopPlayerPreview = NewPreview("ShopPreview", shop.transform, ballTextures);
        shop.menuPlayerPreview = NewPreview("MenuPreview", board[(int)BoardManager.Board.levelSelect], ballTextures);
        shop.previewParentAnim = Add<GuiAnim>("PreviewParent", shop.transform);
        shop.slidersBg = Add<GuiImageAnim>("SlidersBackground", shopBoard);
        shop.slidersBg.image = shop.slidersBg.gameObject.AddComponent<Image>();
        shop.buttonUnlock = Add<GuiRectAnim>("UnlockButton", shopBoard);
        shop.buttonEquip = Add<GuiRectAnim>("EquipButton", shopBoard);
        shop.buttonUnequip = Add<GuiRectAnim>("UnequipButton", shopBoard);
        // The hat is parented to the shop preview.
        shop.hat = Add<RotateHat>("Hat", shop.shopPlayerPreview.transform);
        shop.objectName = NewText("ItemName", shopBoard);
        shop.objectPrice = NewText("ItemPrice", shopBoard);
        shop.unlockParticleTransform = Obj("UnlockParticles", shop.transform).transform;
        shop.mainPreviewPaddle = Add<SpriteColorAnim>("PreviewLockPaddle", shop.transform);
        // The SpriteRenderer is on the paddle's own object.
        shop.mainPreviewPaddle.sprite = shop.mainPreviewPaddle.gameObject.AddComponent<SpriteRenderer>();
        shop.scrollerPaddle = Obj("LockPaddle", shop.transform);
        shop.invisibleUnlockButton = Obj("InvisibleUnlockButton", shopBoard);
        // BoardManager gets the shop last, after all its fields are set.
        boardManager.shop = shop;
    }
}
