/*
 * Keeps a table of level settings and loads each level's scene additively on top of the running
 * main scene, using a coroutine that runs the loading screen, lighting, fog and brick materials.
 * Callers go through StartLevelButtonPressed or LoadLevel. The coroutine sets currentLevelID and
 * currentLevelInfo, loads the scene and applies colours, then raises OnLevelLoadIsDone and fades
 * the loading screen out. A level ID is a position in levelsInfo, and a negative ID picks from
 * levelsInDevelopement, where -1 is entry 0. indexOnList is a separate play order that is used to
 * find the next level. UnloadLoadedLevel undoes the additive load and restores the menu lighting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Class needed for additive loading scenes.
/// http://unity3d.com/learn/tutorials/modules/intermediate/scripting/scene-management
/// </summary>
public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Settings for one level, serializable so they can be edited in the inspector. When
	/// fogDistanceStart and fogDistanceEnd are both zero, fog is turned off for the level, and
	/// indexOnList sets its place in the play order.
	/// </summary>
	[System.Serializable]
	public class LevelInfo 
	{
		/// <summary>
		/// Suffixes attached to keys for loading, saving, etc. need to be unique!
		/// </summary>
		public string prefsSuffix;
		public string sceneName;
		public string levelName;
		public int indexOnList;
		public string streamingMP3FileName = string.Empty;
		public string inputFileName = string.Empty;
		public float BPM;
		public int strokeIndex;
		public float perfectMarkerYOffset;
		public float fogDistanceStart;
		public float fogDistanceEnd;
		public Shader brickShader;
		public int maxCombo;
		public int pathLength;
		public int showBricksAheadCounter;
	}

	private static LevelManager instance;

	/// <summary>
	/// Finds the LevelManager in the scene on first use and caches it in the static field. It
	/// returns null while no such object exists, so the search repeats on every access until one is
	/// found.
	/// </summary>
	public static LevelManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (LevelManager)FindObjectOfType(typeof(LevelManager));

				if (instance == null)
				{
					instance = FindObjectOfType<LevelManager>();
				}
				
				if (instance == null)
				{
					return null;
				}
			}
			return instance;
		}
	}
	
	public int GetLevelInfoLength
	{
		get 
		{
			return levelsInfo.Length;
		}
	}

	public static string mainSceneName = "Main";

	public LevelInfo levelInDevelopement;
	public LevelInfo[] levelsInDevelopement;
	/// <summary>
	/// Colour-table index used by every development level (negative ID) for ambient and fog
	/// colours, because those levels have no colour entries of their own.
	/// </summary>
	public int getLevelInDevelopementColorsFromLevelWithID = 3;
	public LevelInfo[] levelsInfo;

	//variables used when level isn't still loaded
	private int currentLevelID = -1;
	private int currentLevelIndexOnList = -1;

	//set in LoadLevel, available in game
	public LevelInfo currentLevelInfo = null;

	/// <summary>
	/// Raised by the load coroutine, by UnloadLoadedLevel and by StartLevelGameplay; each handler
	/// receives the level ID, or nothing in the unload case.
	/// </summary>
	public System.Action<int> 	OnLevelLoadStarts;
	public System.Action<int> 	OnLevelLoadIsDone;
	public System.Action 		OnLevelUnload;
	public System.Action<int> 	OnLevelStarts;

	public int LevelsCount { get { return levelsInfo.Length; } }
	#region API
	
	/// <summary>
	/// Searches by play order rather than array position and returns the first match. A negative
	/// index maps into the development list, so -1 gives entry 0 and -2 gives entry 1; when nothing
	/// matches, an error is logged and null is returned.
	/// </summary>
	public LevelInfo GetLevelInfoWithIndex(int index)
	{
		if(index < 0)
		{
			return this.levelsInDevelopement[-index-1];
		}
		
		for (int i = 0; i< this.GetLevelInfoLength; ++i)
		{
			if(this.levelsInfo[i].indexOnList == index)
			{
				return this.levelsInfo[i];
			}
		}
		
		Debug.LogError("There is no levelsInfo.indexOnList withIndex = " + index + " in levelsInfo tab");
		
		return null;
	}
	
	public LevelInfo GetLevelInfoWithName(string levelName)
	{
		
		for (int i = 0; i< this.GetLevelInfoLength; ++i)
		{
			if(this.levelsInfo[i].levelName == levelName)
			{
				return this.levelsInfo[i];
			}
		}
		
		Debug.LogError("There is no LevelInfo with levelName = " + levelName + " in levelsInfo tab");
		
		return null;
	}
	
	/// <summary>
	/// Returns the array position, which is the level ID, of the first entry with a matching name,
	/// or -1 after logging an error.
	/// </summary>
	public int GetLevelIDWithName(string levelName)
	{
		
		for (int i = 0; i< this.GetLevelInfoLength; ++i)
		{
			if(this.levelsInfo[i].levelName == levelName)
			{
				return i;
			}
		}
		
		Debug.LogError("[DoGo] assert error, There is no LevelInfo with levelName = " + levelName + " in levelsInfo tab");
		
		return -1;
	}
	
	/// <summary>
	/// Direct array access with no search, so an ID past either array's end throws instead of
	/// returning null.
	/// </summary>
	public LevelInfo GetLevelInfoWithID(int levelID)
	{
		if(levelID < 0)
		{
			return this.levelsInDevelopement[-levelID-1];
		}
		return this.levelsInfo[levelID];
	}
	
	/// <summary>
	/// -1 is passed through as "no level"; any other ID returns that entry's play-order value.
	/// </summary>
	public int GetLevelIndexFromLevelID(int levelID)
	{
		if(levelID == -1)
		{
			return -1;
		}
        return this.levelsInfo[levelID].indexOnList;
	}
	
	/// <summary>
	/// The inverse of GetLevelIndexFromLevelID. It returns -1 when no entry has that play-order
	/// value, and CanShowNextLevelButton relies on that result.
	/// </summary>
	public int GetLevelIDFromLevelIndex(int levelIndex)
	{
		for (int i = 0; i < this.GetLevelInfoLength; ++i)
		{
			if(this.levelsInfo[i].indexOnList == levelIndex)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public string GetLevelName(int levelID)
	{
		if (levelID < 0)
		{
			return string.Empty;
		}
		return this.levelsInfo[levelID].levelName;
	}
	
	public string GetTranslatedLevelName(int levelID)
	{
		if (levelID < 0)
		{
			return string.Empty;
		}
		return Translator.GetValidatedString(this.levelsInfo[levelID].levelName);
	}
	
	
	/// <summary>
	/// Ignored while buttons are blocked. Development levels (negative IDs) skip the unlock check;
	/// the start is recorded for analytics before loading begins.
	/// </summary>
	public void StartLevelButtonPressed(int levelID)
	{
		if(GameManager.blockButtons || LevelSelectBoardController.ignoreStartGameButton)
		{
			return;
		}
		
		if (levelID < 0 || GameDataManager.Instance.IsLevelUnlocked(levelID))
		{
			EventManager.TrackGAEvent(EventManager.GAEventType.ScrMainMenu_PlayGame, LevelManager.Instance.GetLevelInfoWithID(levelID).levelName);
			
			ExponeaManager.Instance.startLevelParameters.startCause = ExponeaManager.StartLevelParameters.StartCause.menu;
			this.LoadLevel(levelID);
		}
	}
	
	/// <summary>
	/// Time scale is reset to 1 because the coroutine waits with WaitForSeconds, which uses scaled
	/// time and would stall at a time scale of 0. isLevelLoaded is set here, before the scene
	/// exists, so UnloadLoadedLevel will act even if the load is still running.
	/// </summary>
	public void LoadLevel(int levelID)
	{
		if(loadingLevel)
		{
			return;
		}
		
		Time.timeScale = 1f;
		isLevelLoaded = true;
		StartCoroutine(LoadLevelAdditive(levelID));
	}
	
	public void ReloadLevel()
	{
		LoadLevel(currentLevelID);
	}
	
	/// <summary>
	/// From a development level (negative ID) this reloads the same ID, because development levels
	/// have no next entry in the list.
	/// </summary>
	public void LoadNextLevel()
	{
        if (currentLevelID < 0)
        {
            LoadLevel(currentLevelID);
        }
        else
        {
		    // The next level is the entry whose play order is one higher. For example, current ID
		    // 2 with indexOnList 4 loads the entry whose indexOnList is 5.
		    LoadLevel(GetLevelIDFromLevelIndex(levelsInfo[currentLevelID].indexOnList+1));	
		}
	}
	
	/// <summary>
	/// True only for a regular level with a following entry in the play order.
	/// </summary>
	public bool CanShowNextLevelButton()
	{
        if (currentLevelID < 0)
        {
            return false;
        }
		return GetLevelIDFromLevelIndex(levelsInfo[currentLevelID].indexOnList+1) >= 0;
	}
	#endregion
	
	bool debug = false;
	bool loadingLevel = false;
	
	/// <summary>
	/// Runs one load from start to finish; its waits and polling loops space the steps across
	/// frames.
	/// </summary>
	private IEnumerator LoadLevelAdditive(int levelID)
	{
		if (debug) UnityEngine.Debug.LogError("1 LoadLevelAdditive: levelID = " + levelID
		 + ", loadingLevel = " + loadingLevel + ", ignoreStartGameButton = " + LevelSelectBoardController.ignoreStartGameButton
		 	+ ", timeScale = " + Time.timeScale);

        // Two LoadLevel calls in the same frame both pass the first check. The first coroutine to
        // resume sets loadingLevel before its next yield, so the second one stops here.
        yield return 0;

        if (loadingLevel)
        {
            yield break;
        }

        if (debug) UnityEngine.Debug.LogError("1111 LoadLevelAdditive: levelID = " + levelID
            + ", loadingLevel = " + loadingLevel + ", ignoreStartGameButton = " + LevelSelectBoardController.ignoreStartGameButton);

		if (debug) UnityEngine.Debug.LogError("2 LoadLevelAdditive: levelID = " + levelID);
		
		//hack!
		GameTimer.Instance.StopMusic();
		
		BoardManager.Instance.SwitchBoard(BoardManager.Board.loading);
		
		LevelSelectBoardController.Instance.FadeAndDisableWhole3DObject();
		
		// Stays set until the colours are applied below, and LoadLevel refuses new loads during
		// that time.
		loadingLevel = true;

        yield return new WaitForSeconds(0.5f);
				
		// The scene load starts only after the loop below sees the fade report ready.
		FadePlaneAndLoadingInfoControler.Instance.Show(2f, 1);

		currentLevelID = levelID;
		if(levelID < 0)
		{
			currentLevelInfo = this.levelsInDevelopement[-levelID-1];
		}
		else
		{
			currentLevelInfo = this.levelsInfo[levelID];
		}
		
		EventManager.TrackEvent(EventManager.EventType.level_start, currentLevelInfo.levelName, -1);
        // A per-level player-prefs flag makes the funnel event fire only the first time each level
        // name is started.
        if (GameDataManager.PlayerPrefsGetInt("LEVEL_START_FUNNEL_" + currentLevelInfo.levelName, 0) == 0)
        {
            GameDataManager.PlayerPrefsSetInt("LEVEL_START_FUNNEL_" + currentLevelInfo.levelName, 1);
            EventManager.TrackEvent(EventManager.EventType.LEVEL_START_FUNNEL_X, currentLevelInfo.levelName, -1);
        }

		
		do
			yield return 0;
		while(!FadePlaneAndLoadingInfoControler.Instance.ready);
			
		if (debug) UnityEngine.Debug.LogError("3 LoadLevelAdditive: levelID = " + levelID);
		// Additive mode keeps the main scene and its managers alive alongside the level scene.
		AsyncOperation async = SceneManager.LoadSceneAsync(this.currentLevelInfo.sceneName, LoadSceneMode.Additive);
		
		
		if (OnLevelLoadStarts != null) OnLevelLoadStarts(levelID);

		if (debug) UnityEngine.Debug.LogError("4 LoadLevelAdditive: levelID = " + levelID);
		while(!async.isDone)
		{
			// Unity's async load progress stops at 0.9 until the scene activates, so adding 0.1
			// lets the bar reach 1.0.
			FadePlaneAndLoadingInfoControler.Instance.ShowProgress(async.progress+0.1f);
			
			yield return 0;
		}
		FadePlaneAndLoadingInfoControler.Instance.ShowProgress(1.0f);
		if (debug) UnityEngine.Debug.LogError("5 LoadLevelAdditive: levelID = " + levelID);

		yield return new WaitForSeconds(0.1f);

		FadePlaneAndLoadingInfoControler.Instance.HideProgress();
				
		// Development levels borrow a regular level's colours; with the default value, ID -2 uses
		// colour index 3.
		int tmpLevelID = levelID;
		if(tmpLevelID < 0)
		{
			tmpLevelID = getLevelInDevelopementColorsFromLevelWithID;
		}

		RenderSettings.ambientLight = GameColorManager.Instance.ambientColors[tmpLevelID];
		
		
		CameraMove.Instance.gameCamera.clearFlags = CameraClearFlags.SolidColor;
		// Dark mode replaces the level's fog with black fog from 0 to 200, ignoring the level's
		// own distances.
		if (GameManager.Instance.darkModeEnabled && GameManager.Instance.darkModeMaterialEnabled) {
			RenderSettings.fogColor = Color.black;
			CameraMove.Instance.gameCamera.backgroundColor = Color.black;
			RenderSettings.fog = true;
			RenderSettings.fogStartDistance = 0;
			RenderSettings.fogEndDistance = 200;
		} else {
			RenderSettings.fogColor = GameColorManager.Instance.fogColors[tmpLevelID];
			CameraMove.Instance.gameCamera.backgroundColor = GameColorManager.Instance.fogColors[tmpLevelID];
			
			if(currentLevelInfo.fogDistanceStart == 0 && currentLevelInfo.fogDistanceEnd == 0)
				RenderSettings.fog = false;
			else
			{
				RenderSettings.fog = true;
				RenderSettings.fogStartDistance = currentLevelInfo.fogDistanceStart;
				RenderSettings.fogEndDistance = currentLevelInfo.fogDistanceEnd;
			}
		}
		GameColorManager.Instance.SetCurrentColorsDescriptionToLevelsDefaultColors(tmpLevelID);
		
		if (debug) UnityEngine.Debug.LogError("6 LoadLevelAdditive: levelID = " + levelID);
		
		yield return new WaitForSeconds(0.1f);
		// From here on, new loads are accepted, although the material and texture steps below
		// still follow.
		loadingLevel = false;
		
		GameColorManager.Instance.ForceOnColorChanged();// level material colors
		
		CameraMove.Instance.SetPositionToFirstBrick();
		
		yield return new WaitForSeconds(0.2f);
		// Both the default and the disabled brick materials take the level's shader.
		SceneLookManager.Instance.defaultBrickMaterialInstance.shader = currentLevelInfo.brickShader;
		SceneLookManager.Instance.disabledBrickMaterialInstance.shader = currentLevelInfo.brickShader;
		
		// Level IDs 3 and 5 get textures from Resources, and every other level clears the main
		// texture. If a texture fails to load, an error is logged and that material is left
		// unchanged.
		if(Instance.currentLevelID == 3)
		{
			Texture2D tex = UnityEngine.Resources.Load<Texture2D> ("Textures/caustic2");
			if(tex)
			{
				SceneLookManager.Instance.defaultBrickMaterialInstance.SetTexture("_CausticTex", tex);
				SceneLookManager.Instance.defaultBrickMaterialInstance.SetTextureScale("_CausticTex", new Vector2(0.02f, 0.02f));
				SceneLookManager.Instance.defaultBrickMaterialInstance.mainTexture = null;
			}
			else
			{
				Debug.LogError("Resources/Textures/caustic2 could not be loaded!");
			}
		}
		else if(Instance.currentLevelID == 5)
		{
			Texture2D tex = UnityEngine.Resources.Load<Texture2D> ("Textures/lod");
			if(tex)
			{
				SceneLookManager.Instance.defaultBrickMaterialInstance.mainTexture = tex;
			}
			else
			{
				Debug.LogError("Resources/Textures/lod could not be loaded!");
			}
		}
		else
		{
			SceneLookManager.Instance.defaultBrickMaterialInstance.mainTexture = null;
		}
		
		SceneLookManager.Instance.SetBgCameraActive(false);
		
		// Logs an error when nothing has subscribed to the load-finished event.
		if (OnLevelLoadIsDone != null) {
			OnLevelLoadIsDone(levelID);
		}
		else {
			Debug.LogError("OnLevelLoadIsDone==null");
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// Collection runs while the loading screen still covers the view, before it fades out.
		System.GC.Collect();
		
		FadePlaneAndLoadingInfoControler.Instance.Hide(4.0f);
		
		if (debug) UnityEngine.Debug.LogError("END LoadLevelAdditive: levelID = " + levelID);
	}

	/// <summary>
	/// Without energy, the energy panel is shown and OnLevelStarts is not raised.
	/// </summary>
	public void StartLevelGameplay()
	{
		if(EnergyManager.Instance.HasEnergy())
		{
			EventManager.TrackGAEvent(EventManager.GAEventType.ScrLevelStart_Start, LevelManager.Instance.currentLevelInfo.levelName);
			GameplayBoardController.Instance.Show(GameplayBoardController.State.gameplay);
			if (OnLevelStarts != null) OnLevelStarts(this.currentLevelID);
		}
		else
		{
			GameManager.Instance.ShowEnergyPanel(true);
		}
	}

	
	public void CancelLevelStart()
	{
		GameplayProgressController.Instance.HideMarkers();
	}
	
	public void EditorLevelLoadEmulation()
	{
		Debug.LogError ("EditorLevelLoadEmulation");
	}
	private void EditorForceColors()
	{
        GameColorManager.Instance.ForceOnColorChanged();
	}
	
	/// <summary>
	/// Cleared by UnloadLoadedLevel, so a second unload call returns at once.
	/// </summary>
	public bool isLevelLoaded = false;
	
	/// <summary>
	/// Reverses a load. It clears the pause flag, switches the game camera to depth-only clearing,
	/// resets the player and unloads the level scene, then restores menu ambient light and the
	/// background camera.
	/// </summary>
	public void UnloadLoadedLevel()
	{
		if(!isLevelLoaded)
		{
			return;
		}
		
		{
			isLevelLoaded = false;
	
			if (GameManager.Instance.paused)
				GameManager.Instance.ClearPauseFlag();
			CameraMove.Instance.gameCamera.clearFlags = CameraClearFlags.Depth;
			
			PlayerMovingTowards.Instance.ResetTrans();
			
			// Null before any load has reached the point that sets it; in that case there is no
			// scene to unload.
			if(currentLevelInfo != null)
			{
				FadePlaneAndLoadingInfoControler.Instance.ShowImmediately();
				
				SceneManager.UnloadSceneAsync(this.currentLevelInfo.sceneName);
			}
			
			//background
			RenderSettings.ambientLight = GameColorManager.Instance.menuAmbientColor;
			SceneLookManager.Instance.SetBgCameraActive(true);
			
			if (OnLevelUnload != null) OnLevelUnload();
		}
	}
}
