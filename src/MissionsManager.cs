/*
 * Keeps a fixed set of active missions (constMissionsCount slots), draws them from the
 * missionParameters table, stores them in prefs, advances them from gameplay counters and pays out
 * diamonds and experience when they are collected. Start subscribes to game events and calls
 * PrepareRandomMissions(false), which either parses the saved mission string or draws a new set.
 * During play, AddMissionCounter and SetMissionCounter pass each event to every unfinished
 * ActiveMission, which filters it by type and level and flags completion. Difficulty rises through
 * a stored value index for each mission type (and each level for per-level types): a draw moves it
 * forward, and GenerateNewMissions moves it back for missions left unfinished. Saving, collecting
 * and skipping all go through SaveMissionsData, which also refreshes missionBoardController, so
 * that reference must be set before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Scene singleton that owns the mission state, player experience and level, and the diamond
/// actions that go through missionBoardController.
/// </summary>
public class MissionsManager : MonoBehaviour {
	
	/// <summary>
	/// Cached by the Instance getter on first access.
	/// </summary>
	static MissionsManager instance=null;

	/// <summary>
	/// A perLevel mission only counts events whose level ID matches its own levelID (see
	/// ApplyAddCounter); a global mission counts events from any level.
	/// </summary>
	public enum MissionScope {
		perLevel,
		global
	};

	/// <summary>
	/// Read by ActiveMission.CheckIfIsDone to decide how the counter is compared with triggerValue.
	/// </summary>
	public enum TriggerType {
		exactly,
		exactlyOrBiggerThan,
		exactlyOrLowerThan
	};

	/// <summary>
	/// The numeric value of each entry indexes missionDescriptionKeys, missionDescription and
	/// missionParameters, and is written into saved mission strings, so the order must stay in step
	/// with those tables and with existing saves. COUNT sizes the parameter table and is the
	/// exclusive upper bound of the random draw of global types.
	/// </summary>
	public enum MissionType {
		Finish_Level_X_for_at_least_Y_percent,
		Get_exctatly_X_crowns_in_level_Y,
		Turn_down_music_in_settings_and_finish_level_Y,
		Make_at_least_combo_Y_in_level_X,
		Make_X_turns_in_total,
		Travel_X_tiles_in_total,
		Make_X_perfect_gold_taps_in_total,
		Make_X_bad_red_taps_in_total,
		Make_X_medium_orange_taps_in_total,
		Make_X_jumps_in_total,
		Make_X_teleports_in_total,
		COUNT
	};

	/// <summary>
	/// One ladder of target values for a mission type, plus its scope and its completion rule.
	/// </summary>
	class MissionParameters
	{
		/// <summary>
		/// Targets in draw order; every table in missionParameters lists them in ascending order.
		/// </summary>
		public int[] missionValues;
		/// <summary>
		/// Set only by the step constructor; GetMissionValueForIndex ignores this flag and reads
		/// infiniteStep directly.
		/// </summary>
		public bool isInfinite;
		/// <summary>
		/// Added once per index past the end of missionValues; stays 0 for the finite constructor,
		/// so indexes past the end return the last value.
		/// </summary>
		public int infiniteStep;
		public MissionScope missionScope;
		public TriggerType triggerType;

		public MissionParameters(int[] values, MissionScope scope, TriggerType trigger_Type)
		{
			missionValues = values;
			isInfinite = false;
			infiniteStep = 0;
			missionScope = scope;
			triggerType = trigger_Type;
		}

		public MissionParameters(int[] values, int step, MissionScope scope, TriggerType trigger_Type)
		{
			missionValues = values;
			isInfinite = true;
			infiniteStep = step;
			missionScope = scope;
			triggerType = trigger_Type;
		}

		/// <summary>
		/// Returns the table entry when the index is inside the table, otherwise extends the table
		/// linearly. Example: the turns ladder has 8 entries ending at 500 with step 100, so index
		/// 8 gives 500 + 100*1 = 600 and index 10 gives 500 + 100*3 = 800.
		/// </summary>
		public int GetMissionValueForIndex(int index)
		{
			if(missionValues.Length>index)
			{
				return missionValues[index];
			}
			else
			{
				return missionValues[missionValues.Length-1] + infiniteStep*(index+1-missionValues.Length);
			}
		}
	};

	/// <summary>
	/// Length of currentActiveMissions and the number of entries in a freshly drawn save string;
	/// PrepareRandomMissions gives slot 0 and slot 1 their own fixed kinds of mission.
	/// </summary>
	public static int constMissionsCount=4;

	public MissionsBoardController missionBoardController;

	/// <summary>
	/// Translator keys, indexed by (int)MissionType; GetTranslatedDescription expects the
	/// translated text to hold the same placeholders as missionDescription.
	/// </summary>
	static string[] missionDescriptionKeys =
	{
		"GetToIn", //MissionType.Finish_Level_X_for_at_least_Y_percent
		"GetCrownsIn", //MissionType.Get_exctatly_X_crowns_in_level_Y
		"FinishWithoutMusic", //MissionType.Turn_down_music_in_settings_and_finish_level_Y
		"MakeAComboIn", //MissionType.Make_at_least_combo_Y_in_level_X
		"MakeTurns", //MissionType.Make_X_turns_in_total
		"TravelTiles", //MissionType.Travel_X_tiles_in_total
		"MakePerfectTaps", //MissionType.Make_X_perfect_gold_taps_in_total
		"MakeBadTaps", //MissionType.Make_X_bad_red_taps_in_total
		"MakeMediumTaps", //MissionType.Make_X_medium_orange_taps_in_total
		"MakeJumps", //MissionType.Make_X_jumps_in_total
		"MakeTeleports" //MissionType.Make_X_teleports_in_total


	};

	/// <summary>
	/// English templates indexed by (int)MissionType; GetDescription substitutes levelPlaceholder
	/// and valuePlaceholder, and these strings feed analytics and logs.
	/// </summary>
	static string[] missionDescription =
	{
		"Get to _VALUE_% in \"_LEVEL_NAME_\"", //MissionType.Finish_Level_X_for_at_least_Y_percent
		"Get _VALUE_ crowns in \"_LEVEL_NAME_\"", //MissionType.Get_exctatly_X_crowns_in_level_Y
		"Finish \"_LEVEL_NAME_\" without music", //MissionType.Turn_down_music_in_settings_and_finish_level_Y
		"Make a combo _VALUE_ in \"_LEVEL_NAME_\"", //MissionType.Make_at_least_combo_Y_in_level_X
		"Make _VALUE_ turns", //MissionType.Make_X_turns_in_total
		"Travel _VALUE_ tiles", //MissionType.Travel_X_tiles_in_total
		"Make _VALUE_ perfect (gold) taps", //MissionType.Make_X_perfect_gold_taps_in_total
		"Make _VALUE_ bad (red) taps", //MissionType.Make_X_bad_red_taps_in_total
		"Make _VALUE_ medium (orange) taps", //MissionType.Make_X_medium_orange_taps_in_total
		"Make _VALUE_ jumps", //MissionType.Make_X_jumps_in_total
		"Make _VALUE_ teleports" //MissionType.Make_X_teleports_in_total


	};

	static string levelPlaceholder = "_LEVEL_NAME_";
	static string valuePlaceholder = "_VALUE_";

	/// <summary>
	/// One entry per MissionType in enum order. The four per-level types use the finite
	/// constructor, so their targets stop at the last entry; the global types use the step
	/// constructor, so their targets keep growing past the table.
	/// </summary>
	MissionParameters[] missionParameters = new MissionParameters[(int)MissionType.COUNT] {
		new MissionParameters(new int[5] {20, 40, 60, 80, 100}, MissionScope.perLevel, TriggerType.exactlyOrBiggerThan), //Finish_Level_X_for_at_least_Y_percent
		new MissionParameters(new int[1] {3}, MissionScope.perLevel, TriggerType.exactly), //Get_exctatly_X_crowns_in_level_Y
		new MissionParameters(new int[1] {1}, MissionScope.perLevel, TriggerType.exactly), //Turn_down_music_in_settings_and_finish_level_Y
		new MissionParameters(new int[5] {20, 40, 60, 80, 100}, MissionScope.perLevel, TriggerType.exactlyOrBiggerThan), //Make_at_least_combo_Y_in_level_X
		new MissionParameters(new int[8] {60, 120, 180, 240, 300, 360, 420, 500}, 100, MissionScope.global, TriggerType.exactlyOrBiggerThan), //Make_X_turns_in_total
		new MissionParameters(new int[8] {300, 500, 700, 900, 1100, 1300, 1500, 1700}, 200, MissionScope.global, TriggerType.exactlyOrBiggerThan), //Travel_X_tiles_in_total
		new MissionParameters(new int[9] {5, 10, 20, 30, 40, 50, 60, 80, 100}, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan), //Make_X_perfect_gold_taps_in_total
		new MissionParameters(new int[9] {5, 10, 20, 30, 40, 50, 60, 80, 100}, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan), //Make_X_bad_red_taps_in_total
		new MissionParameters(new int[9] {5, 10, 20, 30, 40, 50, 60, 80, 100}, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan), //Make_X_medium_orange_taps_in_total
		new MissionParameters(new int[9] {5, 10, 20, 30, 40, 50, 60, 80, 100}, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan), //Make_X_jumps_in_total
		new MissionParameters(new int[9] {5, 10, 20, 30, 40, 50, 60, 80, 100}, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan) //Make_X_teleports_in_total
	};
	
	/// <summary>
	/// Raised only by InvokeLevelUpEvent; assigning PlayerLevel does not raise it.
	/// </summary>
	public System.Action OnPlayerLevelUp;

	/// <summary>
	/// -1 means not read from prefs yet; the PlayerLevel getter loads it on first access,
	/// defaulting to 1.
	/// </summary>
	ObscuredInt playerLevel = -1;
	/// <summary>
	/// Flat experience needed per level: level N starts at (N-1)*expForLevelUp experience.
	/// </summary>
	public ObscuredInt expForLevelUp = 400;

	/// <summary>
	/// Lazily loaded from prefs; the setter stores the value in prefs, reports it to analytics and
	/// sends a one-off event when the level becomes exactly 3.
	/// </summary>
	public int PlayerLevel
	{
		get
		{
			if (playerLevel == -1)
			{
				playerLevel = GameDataManager.GetInt (GameDataManager.PrefsType.playerLevel, 1);
			}
			return playerLevel;
		}
		
		set
		{
			playerLevel = value;
			GameDataManager.SetInt (GameDataManager.PrefsType.playerLevel, playerLevel);

			ExponeaManager.Instance.UpdateGameState(ExponeaManager.GameStateParameters.user_level, playerLevel);

			if (playerLevel == 3) {
				EventManager.LogAppsFlyerPlayerLevelEvent ();
			}
		}
	}

	/// <summary>
	/// Fraction of the current level completed. Example with expForLevelUp 400: level 2 and 600 exp
	/// gives (600-400)/400 = 0.5; Clamp01 keeps the result in 0..1 even when exp has gone past the
	/// threshold but PlayerLevel has not been raised yet.
	/// </summary>
	public float PlayerLevelUpProgres
	{
		get
		{
			return Mathf.Clamp01((float)(ExperiencePoints-((PlayerLevel-1)*expForLevelUp))/(float)expForLevelUp);
		}
	}
	
	//exp od ostatniego poziomu
	public int ExpSinceLastLevelUp
	{
		get
		{
			return ExperiencePoints-((PlayerLevel-1)*expForLevelUp);
		}
	}

	/// <summary>
	/// Becomes negative once ExpSinceLastLevelUp exceeds expForLevelUp; with the numbers above it
	/// gives 400-500 = -100.
	/// </summary>
	public int ExpToNextLevelUp
	{
		get
		{
			return expForLevelUp-(ExpSinceLastLevelUp);
		}
	}

	/// <summary>
	/// Filled by PrepareRandomMissions; the properties and loops below read every slot's flags
	/// directly.
	/// </summary>
	public MissionsManager.ActiveMission[] currentActiveMissions;

	/// <summary>
	/// Skipped missions count as done, because UnlockMissionByVideoAd sets isDone together with
	/// isSkipped.
	/// </summary>
	public bool AllMissionsAreDone
	{
		get
		{
			for (int i = 0; i < currentActiveMissions.Length; i++)
			{
				if(!currentActiveMissions[i].isDone)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Skipped missions are ignored; every other mission must be both done and collected. Returns
	/// true when every mission is skipped.
	/// </summary>
	public bool AllMissionsAreCollected
	{
		get
		{
			for (int i = 0; i < currentActiveMissions.Length; i++)
			{
				if(currentActiveMissions[i].isSkipped)
				{
					continue;
				}

				if(!currentActiveMissions[i].isDone)
				{
					return false;
				}

				if(!currentActiveMissions[i].isCollected)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Counts non-skipped missions that are done but still waiting to be collected, which is the
	/// set AddUncollectedMissionsReward pays out.
	/// </summary>
	public int UncollectedMissionsCount
	{
		get
		{
			int toReturn = 0;
			for (int i = 0; i < currentActiveMissions.Length; i++)
			{
				if(currentActiveMissions[i].isSkipped)
				{
					continue;
				}

				if(currentActiveMissions[i].isDone && !currentActiveMissions[i].isCollected)
				{
					toReturn++;
				}
			}
			return toReturn;
		}
	}

	/// <summary>
	/// Includes skipped missions, since they carry isDone.
	/// </summary>
	public int DoneMissionsCount
	{
		get
		{
			int toReturn = 0;
			for (int i = 0; i < currentActiveMissions.Length; i++)
			{
				if(currentActiveMissions[i].isDone)
				{
					toReturn++;
				}
			}
			return toReturn;
		}
	}

	/// <summary>
	/// missionID is a (int)MissionType and indexes missionParameters directly.
	/// </summary>
	TriggerType GetMissionTriggerType(int missionID)
	{
		return missionParameters[missionID].triggerType;
	}

	MissionScope GetMissionScope(int missionID)
	{
		return missionParameters[missionID].missionScope;
	}

	/// <summary>
	/// Computes a per-level target and then moves the stored index for this mission and level one
	/// step forward, unless it already sits on the table's last entry.
	/// </summary>
	int GetMissionValueForMissionPerLevel(int missionID, int levelID)
	{
		// The key combines mission and level, so each level keeps its own ladder position; a
		// missing key starts at the first table entry.
		int missionValueIndex = GameDataManager.PlayerPrefsGetInt("missionValueIndex"+missionID+"level"+levelID, 0); //DEFAULT 0!!!
		MissionType type = (MissionType)missionID;
		int toReturn = 0;
		Debug.Log("___MissionsManager___GetMissionValue: "+(MissionType)missionID+": missionValueIndex = "+missionValueIndex+", level"+levelID);
		// Percent missions are measured against the player's current progress, so the target is
		// always at or above what has already been reached.
		if(type == MissionType.Finish_Level_X_for_at_least_Y_percent) 
		{
			int levelProgres = GameDataManager.Instance.GetLevelProgress(levelID);
			// A level already at 100% gets target 100 without touching the table walk.
			if(levelProgres >= 100)
			{
				toReturn = 100;
			}
			else
			{
				//UWAGA: NIE MOZE BYC ASSERT-OW Z MISSION GET VALUE; MUSI TO ZWRACAC CO INNEGO KIEDY MAPA JEST UKONCZONA NA 100%, BO NIE
				//BEDZIE REALNEJ MOZLIWOSCI WYKONANIA TEGO ZADANIA!!!!!!!!!!!!!!!!!!!!!!!!!!!
				int safetyParam = 0;
				// Walks up from the stored index until an entry reaches the current progress.
				// Example: progress 45 and stored index 0 go 20 -> 40 -> 60, so the target is 60
				// and the stored index afterwards becomes 3.
				while(missionParameters[missionID].missionValues[missionValueIndex]<levelProgres)
				{
					// Loop guard: after 101 passes it logs and stops walking.
					if(safetyParam++>100)
					{
						Debug.LogError("[GalmeLor] wd exp");
						break;
					}
					missionValueIndex++;
				}
				toReturn = missionParameters[missionID].missionValues[missionValueIndex];
			}
		}
		else if(type == MissionType.Make_at_least_combo_Y_in_level_X)
		{
			// With a perfect combo already recorded, the target is the level's full maxCombo.
			if(GameDataManager.Instance.IsLevelPerfectCombo(levelID))
			{
				toReturn = LevelManager.Instance.levelsInfo[levelID].maxCombo;
				Debug.LogError("levelID = "+levelID+" IsLevelPerfectCombo!!!");
			}
			else
			{
				// Best recorded combo as an integer percentage of maxCombo. Example: best 50 of
				// maxCombo 150 gives 5000/150 = 33.
				int levelComboMaxPercForMission = (int)((float)(GameDataManager.Instance.GetLevelMaxCombo(levelID)*100)/LevelManager.Instance.levelsInfo[levelID].maxCombo);
				Debug.Log("levelID = "+levelID+", levelMaxComboPercentage = "+levelComboMaxPercForMission+", maxCombo = "+LevelManager.Instance.levelsInfo[levelID].maxCombo);
				int safetyParam = 0;
				// Walks up the percentage table until it reaches the player's best. With 33: 20 ->
				// 40, so the target percentage is 40.
				while(missionParameters[missionID].missionValues[missionValueIndex]<levelComboMaxPercForMission)
				{
					if(safetyParam++>1000)
					{
						Debug.LogError("[GalmeLor] wd exp");
						break;
					}
					// The index never moves past the last entry; if that entry is still below the
					// percentage, only the safety counter ends the loop.
					if(missionParameters[missionID].missionValues.Length>missionValueIndex+1)
					{
						missionValueIndex++;
					}
				}
				// Converts the percentage back to a combo count, truncated toward zero. Continuing
				// the example: 40 * 0.01 * 150 = 60.
				toReturn = (int)(missionParameters[missionID].missionValues[missionValueIndex]*0.01f*LevelManager.Instance.levelsInfo[levelID].maxCombo);
			}
		}
		else
		{
			// The crowns and music tables hold a single entry, so these types always get that
			// value and their stored index stays at 0.
			toReturn = missionParameters[missionID].missionValues[missionValueIndex];
		}

		// Stores the next step for the following draw of this mission on this level; at the
		// table's end the index is left as is.
		if(missionParameters[missionID].missionValues.Length>missionValueIndex+1)
		{
			GameDataManager.PlayerPrefsSetInt("missionValueIndex"+missionID+"level"+levelID, missionValueIndex+1);
		}
		Debug.Log("GetMissionValue: "+type.ToString()+": toReturn = "+toReturn+", missionValueIndex = "+missionValueIndex+", level"+levelID);
		return toReturn;
	}

	/// <summary>
	/// Global variant: reads the type's stored index, stores index+1 without a ceiling, and returns
	/// GetMissionValueForIndex, so targets keep growing past the table. Example: a fresh turns
	/// mission returns 60, and its ninth draw (index 8) returns 600.
	/// </summary>
	int GetMissionValue(int missionID)
	{
		int missionValueIndex = GameDataManager.PlayerPrefsGetInt("missionValueIndex"+missionID, 0); //DEFAULT 0!!!
		GameDataManager.PlayerPrefsSetInt("missionValueIndex"+missionID, missionValueIndex+1);
		Debug.Log("___MissionsManager___ GetMissionValue for mission "+(MissionType)missionID+" (global): "+missionParameters[missionID].GetMissionValueForIndex(missionValueIndex));
		return missionParameters[missionID].GetMissionValueForIndex(missionValueIndex);
	}

	/// <summary>
	/// Read-only lookup; called after a draw, so it usually returns the index that the draw already
	/// advanced.
	/// </summary>
	int GetMissionIndexForMissionPerLevel(int missionID, int levelID)
	{
		return GameDataManager.PlayerPrefsGetInt("missionValueIndex"+missionID+"level"+levelID, 0);
	}

	int GetMissionIndex(int missionID)
	{
		return GameDataManager.PlayerPrefsGetInt("missionValueIndex"+missionID, 0);
	}

	/// <summary>
	/// Undoes one global advance, never going below 0, so an abandoned target is offered again at
	/// the next draw of that type.
	/// </summary>
	void ReverseMissionValueIndex(int missionID)
	{
		int missionValueIndex = GameDataManager.PlayerPrefsGetInt("missionValueIndex"+missionID, 0);
		if(missionValueIndex>0)
		{
			GameDataManager.PlayerPrefsSetInt("missionValueIndex"+missionID, missionValueIndex-1);
		}
	}

	/// <summary>
	/// Per-level version of the undo. For percent missions the next draw still re-walks from
	/// progress, so the stored index is only a starting point.
	/// </summary>
	void ReverseMissionValueIndexForMissionPerLevel(int missionID, int levelID)
	{
		int missionValueIndex = GameDataManager.PlayerPrefsGetInt("missionValueIndex"+missionID+"level"+levelID, 0);
		if(missionValueIndex>0)
		{
			GameDataManager.PlayerPrefsSetInt("missionValueIndex"+missionID+"level"+levelID, missionValueIndex-1);
		}
	}

	/// <summary>
	/// Each value reaches exactly one MissionType in ActiveMission.ApplyAddCounter; tapGood feeds
	/// the medium (orange) taps mission.
	/// </summary>
	public enum CounterType 
	{
		tapPerfect,
		tapGood,
		tabBad,
		combo,
		turn,
		brick,
		jump,
		crowns,
		finishPercent,
		winWithoutMusic,
		teleport,
		COUNT
	};

	/// <summary>
	/// Adds val to every unfinished mission; ApplyAddCounter discards events of the wrong type or
	/// level. Newly completed missions show a notification and send analytics, then the state is
	/// saved once. The exp pref is written with the current ExperiencePoints unchanged, because
	/// experience is only granted on collection.
	/// </summary>
	public void AddMissionCounter(CounterType type, int val = 1)
	{
		bool needToSave = false;
		for (int i = 0; i < currentActiveMissions.Length; i++)
		{
			// Already finished missions are skipped, so the isDone check below only catches
			// missions that finished on this call.
			if(!currentActiveMissions[i].isDone)
			{
				// Per-level missions compare GameManager's current level ID with their own
				// levelID.
				currentActiveMissions[i].ApplyAddCounter(type, val, GameManager.Instance.currentLevelID, false);
				if(currentActiveMissions[i].isDone)
				{
					needToSave=true;
					Instance.missionBoardController.ShowGameplayNotification(currentActiveMissions[i]);

					EventManager.LogResourcessEvent(GACurrencyDef.exp, GAResourceFlowType.Source, EventManager.ResourceItemType.mission, EventManager.ResourceItemID.mission_complete, 100);

					EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_done, currentActiveMissions[i].type, currentActiveMissions[i].triggerValue, currentActiveMissions[i].levelID);
					ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[i].type.ToString(), currentActiveMissions[i].GetDescription(), currentActiveMissions[i].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID), currentActiveMissions[i].reward, ExponeaManager.MissionActionType.complete);
				}
			}

		}

		if(needToSave)
		{
			SaveMissionsData();
			GameDataManager.SetInt(GameDataManager.PrefsType.exp, ExperiencePoints);

			// Flags a chest to open once every slot, skipped ones included, is done.
			if(AllMissionsAreDone)
			{
				GameDataManager.SetInt(GameDataManager.PrefsType.chestToOpen, 1);
			}
		}
	}

	/// <summary>
	/// Same flow as AddMissionCounter, but with hardSet true the counter is replaced by val rather
	/// than added to, so it reflects the last reported value instead of a running total.
	/// </summary>
	public void SetMissionCounter(CounterType type, int val)
	{
		bool needToSave = false;
		for (int i = 0; i < currentActiveMissions.Length; i++)
		{
			if(!currentActiveMissions[i].isDone)
			{
				currentActiveMissions[i].ApplyAddCounter(type, val, GameManager.Instance.currentLevelID, true);
				if(currentActiveMissions[i].isDone)
				{
					needToSave=true;
					Instance.missionBoardController.ShowGameplayNotification(currentActiveMissions[i]);

					EventManager.LogResourcessEvent(GACurrencyDef.exp, GAResourceFlowType.Source, EventManager.ResourceItemType.mission, EventManager.ResourceItemID.mission_complete, 100);
					
					EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_done, currentActiveMissions[i].type, currentActiveMissions[i].triggerValue, currentActiveMissions[i].levelID);
					ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[i].type.ToString(), currentActiveMissions[i].GetDescription(), currentActiveMissions[i].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID), currentActiveMissions[i].reward, ExponeaManager.MissionActionType.complete);
				}
			}
			
		}
		
		if(needToSave)
		{
			SaveMissionsData();
			GameDataManager.SetInt(GameDataManager.PrefsType.exp, ExperiencePoints);
			
			if(AllMissionsAreDone)
			{
				GameDataManager.SetInt(GameDataManager.PrefsType.chestToOpen, 1);
			}
		}
	}

	/// <summary>
	/// -1 marks "not loaded yet"; the getter reads prefs (default 0) on first access, and the
	/// setter writes straight back.
	/// </summary>
	ObscuredInt experiencePoints = -1;
	public int ExperiencePoints
	{
		get
		{
			if (experiencePoints == -1)
			{
				experiencePoints = GameDataManager.GetInt (GameDataManager.PrefsType.exp, 0);
			}
			return experiencePoints;
		}
		
		set
		{
			experiencePoints = value;
			GameDataManager.SetInt (GameDataManager.PrefsType.exp, experiencePoints);
		}
	}

	/// <summary>
	/// Finds the scene instance on first access and caches it; returns null when no MissionsManager
	/// exists in the loaded scenes.
	/// </summary>
	public static MissionsManager Instance 
	{
		get 
		{
			if (instance == null) 
			{
				instance = FindObjectOfType(typeof(MissionsManager)) as MissionsManager;

				if (instance == null)
					return null;
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Requires LevelManager, GameManager and missionBoardController to be available. The
	/// subscriptions come before the load so that a game end after this point triggers a save.
	/// </summary>
	void Start () 
	{
		Translator.LanguageChanged += HandleLanguageChange;
		LevelManager.Instance.OnLevelLoadIsDone += HandleOnLevelLoadIsDone;
		GameManager.Instance.OnGameLevelWin += HandleOnGameEnd;
		GameManager.Instance.OnGameOver += HandleOnGameEnd;
		PrepareRandomMissions(false);
		
		missionBoardController.UpdateMissionsIcons();
	}

	void HandleOnLevelLoadIsDone (int levelID)
	{
	}

	/// <summary>
	/// Wins and game overs both save, so counters accumulated during the run are written to prefs.
	/// </summary>
	void HandleOnGameEnd()
	{
		SaveMissionsData();
	}

	void HandleLanguageChange (string langName)
	{
	}

	/// <summary>
	/// Rejection sampling over all level IDs (Random.Range with ints excludes LevelsCount) until an
	/// unlocked one comes up. After 1001 tries it stops and returns the last ID drawn, whether
	/// unlocked or not.
	/// </summary>
	int GetUnlockedLevelRandomID()
	{
		int tmp = -1;
		int safetyParam = 0;
		do 
		{
			if(safetyParam++>1000)
			{
				Debug.LogError("[GalmeLor] wd exp");
				break;
			}
			tmp = UnityEngine.Random.Range(0, LevelManager.Instance.LevelsCount);
		} 
		while(!GameDataManager.Instance.IsLevelUnlocked(tmp));
		
		return tmp;
	}

	/// <summary>
	/// Picks any level ID without checking whether it is unlocked.
	/// </summary>
	int GetLevelRandomID()
	{
		return UnityEngine.Random.Range(0, LevelManager.Instance.LevelsCount);
	}

	/// <summary>
	/// The combo mission needs at least one unlocked level that has no perfect combo yet. Jumps
	/// need the level named "Castle" unlocked and teleports need "Desert"; every other type is
	/// always allowed.
	/// </summary>
	bool CanShowMission(int missionID)
	{
		switch((MissionType)missionID)
		{
		case MissionType.Make_at_least_combo_Y_in_level_X:
			for (int i = 0; i < LevelManager.Instance.LevelsCount; i++)
			{
				if(GameDataManager.Instance.IsLevelUnlocked(i) && !GameDataManager.Instance.IsLevelPerfectCombo(i))
				{
					UnityEngine.Debug.Log("___MissionsManager___ CanShowComboMission TRUE (i = "+i+")");
					return true;
				}
			}
			Debug.LogError("___MissionsManager___ CanShowComboMission false_____!");
			return false;
		case MissionType.Make_X_jumps_in_total:
			return GameDataManager.Instance.IsLevelUnlocked(LevelManager.Instance.GetLevelIDWithName("Castle"));
		case MissionType.Make_X_teleports_in_total:
			return GameDataManager.Instance.IsLevelUnlocked(LevelManager.Instance.GetLevelIDWithName("Desert"));
		}
		return true;
	}

	/// <summary>
	/// Reads the 0/1 flag that SetMissionAsUsed writes under a key built from the mission and level
	/// IDs.
	/// </summary>
	bool MissionWasUsed(int missionID, int levelID)
	{
		return GameDataManager.PlayerPrefsGetInt("mu"+missionID+"-"+levelID, 0) == 1;
	}

	void SetMissionAsUsed(int missionID, int levelID)
	{
		GameDataManager.PlayerPrefsSetInt("mu"+missionID+"-"+levelID, 1);
	}

	/// <summary>
	/// Replaces the whole mission set. Without forceNew it first tries the saved string; with
	/// forceNew, or when nothing is saved, it draws a new set, records its global types as
	/// lastUsedMissions, applies Randomize and saves.
	/// </summary>
	void PrepareRandomMissions(bool forceNew=false)
	{
		// A fresh array, so earlier mission objects are dropped; any slot not filled below stays
		// null.
		currentActiveMissions = new MissionsManager.ActiveMission[constMissionsCount];
		string loadedData = string.Empty;
		if(forceNew)
		{
		}
		else
		{
			loadedData = LoadMissionsData();
		}
		
		if(string.IsNullOrEmpty(loadedData)) {
			// Only a fresh draw advances the board's change interval; reloading saved missions
			// leaves it alone.
			missionBoardController.IncrementMissionChangeIntervalIndex();
			UnityEngine.Debug.Log("___MissionsManager___ 0 forceNew = "+forceNew);
			List<int> lastUsedMission = new List<int>();
			List<int> currentUsedMission = new List<int>();
			string lastUsedMissionsData = GameDataManager.GetString(GameDataManager.PrefsType.lastUsedMissions, string.Empty);
			UnityEngine.Debug.Log("lastUsedMissionsData GetString: "+lastUsedMissionsData);
			if(string.IsNullOrEmpty(lastUsedMissionsData))
			{
				UnityEngine.Debug.Log("lastUsedMissionsData id NULL or empty");
			}
			else
			{
				UnityEngine.Debug.Log("lastUsedMissionsData = "+lastUsedMissionsData);
				// The saved list ends with '|', so the last split element is empty and gets
				// skipped.
				string[] parts = lastUsedMissionsData.Split ('|');
				for(int i=0;i<parts.Length;i++) {
					if (!string.IsNullOrEmpty (parts [i])) 
					{
						lastUsedMission.Add (int.Parse (parts [i]));
					}
				}
			}

			// Marks the level already given to each slot so that slots get different levels while
			// enough levels are unlocked.
			bool[] usedLevels = new bool[LevelManager.Instance.LevelsCount];
			int unlockedLevelsCount = GameDataManager.Instance.GetUnlockedLevelsCount();

			try
			{
				for (int i = 0; i < currentActiveMissions.Length; i++)
				{
					int tmpLevelID = -1;

					int safetyParam = 0;
					do 
					{
						if(safetyParam++>1000)
						{
							Debug.LogError("[GalmeLor] wd exp, i = "+i+", usedLevels.Length = "+usedLevels.Length);
							break;
						}
						tmpLevelID = GetUnlockedLevelRandomID();
						// When fewer levels are unlocked than slots filled so far, the first pick
						// is kept even if that level is already used. Example: with 2 unlocked
						// levels, slot 2 takes whatever unlocked ID comes up.
						if(unlockedLevelsCount<=i)
						{
							if(PluginsBinding.Instance.galmelorDebug)
							{
								Debug.LogError("[GalmeLor] !(unlockedLevelsCount<i); unlockedLevelsCount = "+unlockedLevelsCount+", i = "+i);
							}
							break;
						}
					} 
					while(usedLevels[tmpLevelID]);

					usedLevels[tmpLevelID] = true;

					// Slot 0 gets a per-level percent or crowns mission, unless the music mission
					// is flagged as used for that level, in which case the slot falls through to
					// the global draw.
					if(i<1 && !MissionWasUsed((int)MissionType.Turn_down_music_in_settings_and_finish_level_Y, tmpLevelID))
					{
						// A level finished at 100% has no percent step left, so it gets the crowns
						// mission instead.
						bool levelIsFinishedIn100Percent = GameDataManager.Instance.GetLevelProgress(tmpLevelID) == 100;
						
						MissionType tmpMissionType = 0;
						int tmpTriggerValue = 0;
						
						if(levelIsFinishedIn100Percent)
						{
							tmpMissionType = MissionType.Get_exctatly_X_crowns_in_level_Y;
							tmpTriggerValue = GetMissionValueForMissionPerLevel((int)tmpMissionType, tmpLevelID);
							
							currentActiveMissions[i] = new ActiveMission(tmpMissionType, tmpTriggerValue, tmpLevelID, GetMissionTriggerType((int)tmpMissionType));
						}
						else 
						{
							tmpMissionType = MissionType.Finish_Level_X_for_at_least_Y_percent;
							tmpTriggerValue = GetMissionValueForMissionPerLevel((int)tmpMissionType, tmpLevelID);
							
							currentActiveMissions[i] = new ActiveMission(tmpMissionType, tmpTriggerValue, tmpLevelID, GetMissionTriggerType((int)tmpMissionType));
						}

						// Subtracts one to point back at the step just drawn when the stored index
						// was advanced; the drawn event is sent only while that number is at most
						// 10.
						int missionIndex = GetMissionIndexForMissionPerLevel((int)tmpMissionType, tmpLevelID)-1;
						if(missionIndex<=10) {
							EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_drawn, tmpMissionType, tmpTriggerValue, tmpLevelID);
						}
						ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[i].type.ToString(), currentActiveMissions[i].GetDescription(), currentActiveMissions[i].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID), currentActiveMissions[i].reward, ExponeaManager.MissionActionType.receive);

						UnityEngine.Debug.Log("___MissionsManager___ i=="+i+" >>> tmpLevelID = "+tmpLevelID+", missionType = "+tmpMissionType+", triggerValue = "+currentActiveMissions[i].triggerValue+", levelIsFinishedIn100Percent = "+levelIsFinishedIn100Percent);
					}
					else if(i==1 && CanShowMission((int)MissionType.Make_at_least_combo_Y_in_level_X))
					{
						safetyParam = 0;
						// Rerolls among unlocked levels until one has no perfect combo; the reroll
						// does not consult usedLevels, so this level can match slot 0's.
						while(GameDataManager.Instance.IsLevelPerfectCombo(tmpLevelID))
						{
							if(safetyParam++>1000)
							{
								Debug.LogError("[GalmeLor] wd exp");
								break;
							}
							tmpLevelID=GetUnlockedLevelRandomID();
						}
						
						MissionType tmpMissionType = MissionType.Make_at_least_combo_Y_in_level_X;
						int tmpTriggerValue = GetMissionValueForMissionPerLevel((int)tmpMissionType, tmpLevelID);
						
						currentActiveMissions[i] = new ActiveMission(tmpMissionType, tmpTriggerValue, tmpLevelID, GetMissionTriggerType((int)tmpMissionType));
						int missionIndex = GetMissionIndexForMissionPerLevel((int)tmpMissionType, tmpLevelID)-1;
						if(missionIndex<=10) {
							EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_drawn, tmpMissionType, tmpTriggerValue, tmpLevelID);
						}

						ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[i].type.ToString(), currentActiveMissions[i].GetDescription(), currentActiveMissions[i].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID), currentActiveMissions[i].reward, ExponeaManager.MissionActionType.receive);
					}
					else
					{
						safetyParam = 0;
						MissionType tmpMissionType = 0;
						do 
						{
							if(safetyParam++>1000)
							{
								Debug.LogError("[GalmeLor] wd exp");
								break;
							}
							// Random.Range with ints excludes the upper bound. This yields types
							// Make_X_turns_in_total up to COUNT-1, the global types in the table.
							tmpMissionType = (MissionType)UnityEngine.Random.Range((int)MissionType.Make_X_turns_in_total, (int)MissionType.COUNT);
						} 
						while(lastUsedMission.Contains((int)tmpMissionType) || currentUsedMission.Contains((int)tmpMissionType) || !CanShowMission((int)tmpMissionType));

						// Advances the stored global index for this type as a side effect.
						int tmpTriggerValue = GetMissionValue((int)tmpMissionType);

						int missionLevelID = -1;

						switch(GetMissionScope((int)tmpMissionType))
						{
						case MissionScope.global:
							currentActiveMissions[i] = new ActiveMission(tmpMissionType, tmpTriggerValue, GetMissionTriggerType((int)tmpMissionType));
							break;
						case MissionScope.perLevel:
							missionLevelID = GetUnlockedLevelRandomID();
							currentActiveMissions[i] = new ActiveMission(tmpMissionType, tmpTriggerValue, missionLevelID, GetMissionTriggerType((int)tmpMissionType));
							break;
						}

						// Stops later slots in this draw from repeating the type, and becomes
						// lastUsedMissions for the next draw.
						currentUsedMission.Add((int)tmpMissionType);

						int missionIndex = GetMissionIndex((int)tmpMissionType)- 1;
						if(missionIndex <= 10) {
							EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_drawn, tmpMissionType, tmpTriggerValue, missionLevelID);
						}
						ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[i].type.ToString(), currentActiveMissions[i].GetDescription(), currentActiveMissions[i].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID), currentActiveMissions[i].reward, ExponeaManager.MissionActionType.receive);

						UnityEngine.Debug.Log("___MissionsManager___ i=="+i+" >>> GLOBAL MISSION, missionType = "+tmpMissionType+", triggerValue = "+currentActiveMissions[i].triggerValue);
					}
				}
			}
			catch(Exception exc)
			{
				UnityEngine.Debug.LogError("[GalmeLor] Eeeexception! Message = "+exc.Message+", Data = "+exc.Data+", StackTrace = "+exc.StackTrace);
			}

			// Rebuilds the list as IDs each followed by '|', the same format the parser above
			// reads.
			lastUsedMissionsData = string.Empty;
			for(int i=0;i<currentUsedMission.Count;i++) {
				lastUsedMissionsData += currentUsedMission[i]+"|";
			}
			GameDataManager.SetString(GameDataManager.PrefsType.lastUsedMissions, lastUsedMissionsData);
			UnityEngine.Debug.Log("lastUsedMissionsData SetString: "+lastUsedMissionsData);
			
			// Randomize runs only after every slot has been filled, and before the set is saved.
			currentActiveMissions.Randomize ();
			
			SaveMissionsData();
		}
		else
		{
			UnityEngine.Debug.Log("___MissionsManager___ 1 forceNew = "+forceNew);
			// Saved format: one GetDataString entry per slot, each followed by '|'. The split
			// therefore has one extra trailing element, and the loop reads only the first
			// constMissionsCount elements.
			string[] loadedDataTab = loadedData.Split('|');
			for (int i = 0; i < currentActiveMissions.Length; i++)
			{
				// An empty entry leaves its slot null.
				if(string.IsNullOrEmpty(loadedDataTab[i])) continue;
				currentActiveMissions[i] = new ActiveMission(loadedDataTab[i]);
			}
		}
		
		string debugLogStr = string.Empty;
		for (int i = 0; i < currentActiveMissions.Length; i++)
		{
			debugLogStr+=i+". "+currentActiveMissions[i].GetDescription()+"\n";
		}
		Debug.Log("__\n"+debugLogStr);

		missionBoardController.UpdateBoard(false);
	}
	
	/// <summary>
	/// Writes every slot as GetDataString plus '|' into the missionsData pref, then refreshes the
	/// board's icons and view and has it store its time prefs.
	/// </summary>
	public void SaveMissionsData() {
		string data = string.Empty;
		for (int i = 0; i < currentActiveMissions.Length; i++)
		{
			data += currentActiveMissions[i].GetDataString()+"|";
		}

		GameDataManager.SetString (GameDataManager.PrefsType.missionsData, data);
		if(PluginsBinding.Instance.galmelorDebug)
		{
			Debug.LogError("[GalmeLor] ___MissionsManager___ SaveMissionsData: "+data);
		}

		missionBoardController.UpdateMissionsIcons();
		missionBoardController.UpdateBoard(false);
		missionBoardController.SaveTimePrefs();
	}
	
	/// <summary>
	/// Returns the raw saved string; an empty result makes PrepareRandomMissions draw a new set.
	/// </summary>
	string LoadMissionsData() {
		string data = GameDataManager.GetString (GameDataManager.PrefsType.missionsData, string.Empty);
		if(PluginsBinding.Instance.galmelorDebug)
		{
			Debug.LogError("[GalmeLor] ___MissionsManager___ LoadMissionsData: "+data);
		}

		return data;
	}

	/// <summary>
	/// Marks the slot collected and redraws its frame in both mission frame sets. It saves only
	/// while some non-skipped mission is still uncollected, then grants 100 experience and the
	/// mission's diamond reward.
	/// </summary>
	public void CollectMission(int missionIndex)
	{
		currentActiveMissions[missionIndex].isCollected = true;

		missionBoardController.missionFrames[missionIndex].UpdateView(currentActiveMissions[missionIndex]);
		missionBoardController.gameOverMissionFrames[missionIndex].UpdateView(currentActiveMissions[missionIndex]);

		if(AllMissionsAreCollected)
		{
		}
		else
		{
			SaveMissionsData();
		}

		// Goes through the ExperiencePoints setter, which also writes prefs.
		ExperiencePoints += 100;

		missionBoardController.UpdateMissionsIcons();

		missionBoardController.Diamonds += currentActiveMissions[missionIndex].reward;
		EventManager.LogResourcessEvent(GACurrencyDef.diamonds, GAResourceFlowType.Source, EventManager.ResourceItemType.mission, EventManager.ResourceItemID.mission_complete, currentActiveMissions[missionIndex].reward);

		ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[missionIndex].type.ToString(), currentActiveMissions[missionIndex].GetDescription(), currentActiveMissions[missionIndex].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[missionIndex].levelID), currentActiveMissions[missionIndex].reward, ExponeaManager.MissionActionType.collect);
		ExponeaManager.Instance.TrackRewardEvent(ExponeaManager.RewardName.diamonds, ExponeaManager.RewardCauseType.mission_collect, currentActiveMissions[missionIndex].reward);
	}

	/// <summary>
	/// Every unfinished mission has its stored value index stepped back, so its target comes up
	/// again later, and is reported as failed before a forced new draw. When every mission is done,
	/// nothing is stepped back.
	/// </summary>
	public void GenerateNewMissions() 
	{
		if(AllMissionsAreDone)
		{
			
		}
		else
		{
			for (int i = 0; i < currentActiveMissions.Length; i++) {
				if (!currentActiveMissions [i].isDone) {
					switch (currentActiveMissions [i].missionScope) {
					case MissionScope.perLevel:
						ReverseMissionValueIndexForMissionPerLevel ((int)currentActiveMissions [i].type, currentActiveMissions [i].levelID);
						break;
					case MissionScope.global:
						ReverseMissionValueIndex ((int)currentActiveMissions [i].type);
						break;
					}
					EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_fail, currentActiveMissions [i].type, currentActiveMissions [i].triggerValue, currentActiveMissions [i].levelID);
					ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[i].type.ToString(), currentActiveMissions[i].GetDescription(), currentActiveMissions[i].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID), currentActiveMissions[i].reward, ExponeaManager.MissionActionType.fail);
				}
			}
		}
		
		PrepareRandomMissions(true);
	}

	/// <summary>
	/// Slot index in currentActiveMissions; it must be set before UnlockMissionByVideoAd or
	/// GetMissionToUnlockByVideoAdName is called.
	/// </summary>
	public int missionToUnlockByVideoAd;

	/// <summary>
	/// Marks the chosen mission both done and skipped. Skipped missions count toward
	/// AllMissionsAreDone, but they are excluded from collection counts and from
	/// AddUncollectedMissionsReward.
	/// </summary>
	public void UnlockMissionByVideoAd()
	{
		currentActiveMissions[missionToUnlockByVideoAd].isDone = true;
		currentActiveMissions[missionToUnlockByVideoAd].isSkipped = true;
		EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_skip, currentActiveMissions[missionToUnlockByVideoAd].type, currentActiveMissions[missionToUnlockByVideoAd].triggerValue, currentActiveMissions[missionToUnlockByVideoAd].levelID);
		ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[missionToUnlockByVideoAd].type.ToString(), currentActiveMissions[missionToUnlockByVideoAd].GetDescription(), currentActiveMissions[missionToUnlockByVideoAd].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[missionToUnlockByVideoAd].levelID), currentActiveMissions[missionToUnlockByVideoAd].reward, ExponeaManager.MissionActionType.skip);
		GameDataManager.SetInt(GameDataManager.PrefsType.exp, ExperiencePoints);
		if(AllMissionsAreDone)
		{
			GameDataManager.SetInt(GameDataManager.PrefsType.chestToOpen, 1);
		}
		missionBoardController.UnlockMissionByVideoAd();
		SaveMissionsData();
	}

	public string GetMissionToUnlockByVideoAdName()
	{
		return currentActiveMissions[missionToUnlockByVideoAd].GetDescription();
	}


	/// <summary>
	/// True while the chest pref is at least 1; assigning false clears it, and assigning true
	/// leaves the pref unchanged. The pref is set to 1 by the all-done checks in the counter and
	/// skip methods.
	/// </summary>
	public bool WaitingForOpenChest
	{
		get
		{
			return GameDataManager.GetInt (GameDataManager.PrefsType.chestToOpen, 0)>=1;
		}
		
		set
		{
			if(!value)
			{
				GameDataManager.SetInt(GameDataManager.PrefsType.chestToOpen, 0);
			}
		}
	}

	/// <summary>
	/// Grants 100 experience and 100 diamonds and plays the diamond animation at the board's chest
	/// transform; it does not touch the chest flag.
	/// </summary>
	public void CollectRewardForChest()
	{
		ExperiencePoints+=100;

		EventManager.LogResourcessEvent(GACurrencyDef.exp, GAResourceFlowType.Source, EventManager.ResourceItemType.mission, EventManager.ResourceItemID.chest_bonus, 100);

		int reward = 100;

		missionBoardController.Diamonds+=reward;

		ParticlesManager.Instance.ShowDiamondsAnim(missionBoardController.openChestParticlesTransform.position, reward, true);

		EventManager.LogResourcessEvent(GACurrencyDef.diamonds, GAResourceFlowType.Source, EventManager.ResourceItemType.mission, EventManager.ResourceItemID.chest_bonus, reward);

		ExponeaManager.Instance.TrackRewardEvent(ExponeaManager.RewardName.diamonds, ExponeaManager.RewardCauseType.chest_open, reward);

		missionBoardController.UpdateMissionsIcons();
	}

	/// <summary>
	/// Sums the rewards of done, uncollected, non-skipped missions and adds them to the board's
	/// diamonds in one step; the missions are not marked as collected here.
	/// </summary>
	public void AddUncollectedMissionsReward()
	{
		int toAdd = 0;
		for (int i = 0; i < currentActiveMissions.Length; i++)
		{
			if(currentActiveMissions[i].isDone && !currentActiveMissions[i].isCollected && !currentActiveMissions[i].isSkipped)
			{
				toAdd+=currentActiveMissions[i].reward;

				EventManager.LogResourcessEvent(GACurrencyDef.diamonds, GAResourceFlowType.Source, EventManager.ResourceItemType.mission, EventManager.ResourceItemID.mission_complete, currentActiveMissions[i].reward);

				EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_collect_WithLevelUp);

				ExponeaManager.Instance.TrackMissionEvent(currentActiveMissions[i].type.ToString(), currentActiveMissions[i].GetDescription(), currentActiveMissions[i].triggerValue, LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID), currentActiveMissions[i].reward, ExponeaManager.MissionActionType.collect);
				ExponeaManager.Instance.TrackRewardEvent(ExponeaManager.RewardName.diamonds, ExponeaManager.RewardCauseType.mission_collect, currentActiveMissions[i].reward);
			}
		}
		missionBoardController.Diamonds+=toAdd;
	}
	
	/// <summary>
	/// The only place OnPlayerLevelUp is raised; nothing happens when it has no subscribers.
	/// </summary>
	public void InvokeLevelUpEvent()
	{
		if(OnPlayerLevelUp != null)
			OnPlayerLevelUp.Invoke();
	}

	/// <summary>
	/// Each of the three Buy*Pack methods opens a store listing through Application.OpenURL.
	/// </summary>
	public void BuySmallDiamondsPack()
	{
		Application.OpenURL("market://details?id=com.example.appone");
	}

	public void BuyMediumDiamondsPack()
	{
		Application.OpenURL("market://details?id=com.example.apptwo");
	}

	public void BuyBigDiamondsPack()
	{
		Application.OpenURL("market://details?id=com.example.appthree");
	}

	/// <summary>
	/// Asks the plugin binding to show a video with the addDiamonds bonus type.
	/// </summary>
	public void BuyDiamondsForVideo()
	{
		PluginsBinding.Instance.ShowVideo(PluginsBinding.BonusType.addDiamonds, 0.01f);
	}

	public void AddSmallDiamondsPack()
	{
	}
	public void AddMediumDiamondsPack()
	{
		
	}
	public void AddBigDiamondsPack()
	{
		
	}

	/// <summary>
	/// Grants a flat 10 diamonds through the board's Diamonds property.
	/// </summary>
	public void AddDiamondsForVideo()
	{
		missionBoardController.Diamonds+=10;
	}

	public bool HasMoney(int diamonds)
	{
		return missionBoardController.Diamonds>= diamonds;
	}
	
	/// <summary>
	/// Does not check the balance itself; callers use HasMoney first.
	/// </summary>
	public void SpendMoney(int diamonds)
	{
		missionBoardController.Diamonds-=diamonds;
	}

	/// <summary>
	/// Serializable state of one drawn mission: its target, its progress counter, and its done,
	/// collected and skipped flags.
	/// </summary>
	[System.Serializable]
	public class ActiveMission {
		public MissionType type;
		public int triggerValue;
		public bool isDone;
		public bool isCollected;
		public bool isSkipped;

		public int levelID;
		/// <summary>
		/// Diamond reward paid on collection. It is not part of GetDataString, so missions loaded
		/// from a save always carry 25.
		/// </summary>
		public int reward = 25;
		public int counter;

		public MissionScope missionScope;
		public TriggerType triggerType;
		

		/// <summary>
		/// Per-level mission with a fresh counter; isSkipped keeps its default false.
		/// </summary>
		public ActiveMission(MissionType missionType, int val, int level_ID, TriggerType trigger_Type) {
			type = missionType;
			triggerValue = val;
			isDone = false;
			isCollected = false;
			levelID = level_ID;
			counter = 0;
			missionScope = MissionScope.perLevel;
			triggerType = trigger_Type;
		}

		/// <summary>
		/// Global mission; levelID -1 means no level, and ApplyAddCounter skips the level check for
		/// global scope.
		/// </summary>
		public ActiveMission(MissionType missionType, int val, TriggerType trigger_Type) {
			type = missionType;
			triggerValue = val;
			isDone = false;
			isCollected = false;
			levelID = -1;
			counter = 0;
			missionScope = MissionScope.global;
			triggerType = trigger_Type;
		}

		/// <summary>
		/// Parses the nine ';' fields in GetDataString order. A parse failure is logged rather than
		/// thrown, so the fields before the failing one keep their parsed values and the rest keep
		/// their defaults.
		/// </summary>
		public ActiveMission(string data) {
			string[] dataTab = data.Split(';');
			try
			{
				type = (MissionType)int.Parse(dataTab[0]);
				triggerValue = int.Parse(dataTab[1]);
				isDone = bool.Parse(dataTab[2]);
				isCollected = bool.Parse(dataTab[3]);
				levelID = int.Parse(dataTab[4]);
				counter = int.Parse(dataTab[5]);
				missionScope = (MissionScope)int.Parse(dataTab[6]);
				triggerType = (TriggerType)int.Parse(dataTab[7]);
				isSkipped = bool.Parse(dataTab[8]);
			}
			catch(Exception exc)
			{
				UnityEngine.Debug.LogError("___MissionsManager___ ActiveMission constructor Exception "+exc.Message+", data = "+data+", dataTab.Length = "+dataTab.Length);
			}
		}
		
		/// <summary>
		/// Example for a global turns mission: "4;60;False;False;-1;12;1;1;False" (type, target,
		/// done, collected, level, counter, scope, trigger, skipped). Booleans are written as
		/// True/False, which bool.Parse reads back.
		/// </summary>
		public string GetDataString() {
			return (int)type+";"+triggerValue+";"+isDone+";"+isCollected+";"+levelID+";"+counter+";"+(int)missionScope+";"+(int)triggerType+";"+isSkipped;
		}

		/// <summary>
		/// Localized text: looks up the key with Translator and then fills in the translated level
		/// name (per-level only) and the target value.
		/// </summary>
		public string GetTranslatedDescription() {
			switch (missionScope) 
			{
			case MissionScope.perLevel:
				return Translator.GetValidatedString(missionDescriptionKeys [(int)type]).Replace(levelPlaceholder, LevelManager.Instance.GetTranslatedLevelName (levelID)).Replace(valuePlaceholder, triggerValue.ToString());
			case MissionScope.global:
				return Translator.GetValidatedString(missionDescriptionKeys [(int)type]).Replace(valuePlaceholder, triggerValue.ToString());
			}
			Debug.LogError("[GalmeLor] Assert error: ActiveMission.GetTranslatedDescription; missionScope = "+missionScope);
			return string.Empty;
		}

		/// <summary>
		/// English text built from missionDescription; this is the text sent to analytics and
		/// written to logs.
		/// </summary>
		public string GetDescription() {
			switch (missionScope) 
			{
			case MissionScope.perLevel:
				return missionDescription [(int)type].Replace(levelPlaceholder, LevelManager.Instance.GetLevelName (levelID)).Replace(valuePlaceholder, triggerValue.ToString());
			case MissionScope.global:
				return missionDescription [(int)type].Replace(valuePlaceholder, triggerValue.ToString());
			}
			Debug.LogError("[GalmeLor] Assert error: ActiveMission.GetDescription; missionScope = "+missionScope);
			return string.Empty;
		}

		/// <summary>
		/// Per-level missions ignore events from other levels. The switch then returns early unless
		/// the counter type belongs to this mission's type; otherwise the counter is replaced
		/// (hardSet) or increased, and completion is checked.
		/// </summary>
		public void ApplyAddCounter(CounterType counterType, int val, int _levelID, bool hardSet) 
		{
			if(missionScope == MissionScope.perLevel && levelID != _levelID)
			{
				// Only music-mission events from the wrong level are logged; other mismatches
				// return silently.
				if(counterType == CounterType.winWithoutMusic)
				{
					Debug.LogError("KURWA: missionScope = "+missionScope+", levelID = "+levelID+", _levelID = "+_levelID);
				}
				return;
			}
			switch(counterType) 
			{
			case CounterType.tapPerfect://MissionType.Make_X_perfect_gold_taps_in_total:
				if(type==MissionType.Make_X_perfect_gold_taps_in_total){}
				else
					return;
				break;
			case CounterType.tapGood: //MissionType.Make_X_medium_orange_taps_in_total:
				if(type==MissionType.Make_X_medium_orange_taps_in_total){}
				else
					return;
				break;
			case CounterType.tabBad: //MissionType.Make_X_bad_red_taps_in_total:
				if(type==MissionType.Make_X_bad_red_taps_in_total){}
				else
					return;
				break;
			case CounterType.combo: //MissionType.Make_at_least_combo_Y_in_level_X:
				if(type==MissionType.Make_at_least_combo_Y_in_level_X){}
				else
					return;
				break;
			case CounterType.turn: //MissionType.Make_X_turns_in_total:
				if(type==MissionType.Make_X_turns_in_total){}
				else
					return;
				break;
			case CounterType.brick: //MissionType.Travel_X_tiles_in_total:
				if(type==MissionType.Travel_X_tiles_in_total){}
				else
					return;
				break;
			case CounterType.crowns: //MissionType.Get_exctatly_X_crowns_in_level_Y:
				if(type==MissionType.Get_exctatly_X_crowns_in_level_Y){}
				else
					return;
				break;
			case CounterType.finishPercent: //MissionType.Finish_Level_X_for_at_least_Y_percent:
				if(type==MissionType.Finish_Level_X_for_at_least_Y_percent){}
				else
					return;
				break;
			case CounterType.winWithoutMusic: //MissionType.Turn_down_music_in_settings_and_finish_level_Y:
				if(type==MissionType.Turn_down_music_in_settings_and_finish_level_Y){}
				else
					return;
				break;
			case CounterType.jump: //MissionType.Make_X_jumps_in_total:
				if(type==MissionType.Make_X_jumps_in_total){}
				else
					return;
				break;
			case CounterType.teleport: //MissionType.Make_X_teleports_in_total:
				if(type==MissionType.Make_X_teleports_in_total){}
				else
					return;
				break;
			}

			// With hardSet, the counter equals the last reported value; with additions, it is a
			// running total across calls and runs.
			if(hardSet)
			{
				counter = val;
			}
			else
			{
				counter+=val;
			}
			CheckIfIsDone();
		}

		/// <summary>
		/// Clears isCollected on every call. The manager only calls this for missions that are not
		/// done yet, so missions that are already collected are not reset by those paths.
		/// </summary>
		void CheckIfIsDone()
		{
			switch(triggerType)
			{
			case TriggerType.exactly:
				// Needs an exact match. Example: a crowns target of 3 set to 3 through
				// SetMissionCounter completes, but reaching 4 through additions never does.
				if(counter == triggerValue)
				{
					isDone = true;
				}
				break;
			case TriggerType.exactlyOrBiggerThan:
				// Clamps the counter to the target on completion. Example: target 60, counter 58
				// plus 5 gives 63, so counter becomes 60 and the mission is done, which keeps
				// progress at 100%.
				if(counter >= triggerValue)
				{
					counter = triggerValue;
					isDone = true;
				}
				break;
			case TriggerType.exactlyOrLowerThan:
				if(counter <= triggerValue)
				{
					counter = triggerValue;
					isDone = true;
				}
				break;
			}
			isCollected = false;
		}

		/// <summary>
		/// Integer percentage, only for exactlyOrBiggerThan missions; for example 30 of 60 gives
		/// 50. Other trigger types report 0.
		/// </summary>
		public int GetMissionProgress()
		{
			if (triggerType == TriggerType.exactlyOrBiggerThan)
			{
				return (int)((ObscuredFloat) counter / (ObscuredFloat) triggerValue * 100);
			}
			return 0;
		}

		/// <summary>
		/// Shows "counter/target", for example "30/60", for exactlyOrBiggerThan missions, and an
		/// empty string for the other trigger types.
		/// </summary>
		public string GetMissionProgressString()
		{
			if (triggerType == TriggerType.exactlyOrBiggerThan)
			{
				return counter+"/"+triggerValue;
			}
			return string.Empty;
		}
	}
}
