using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// Persistent singleton that owns the level order, loads scenes through a fade, and records
/// progress, camera position and the last played scene in the savegame.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public static LevelManager instance;						//use this object as singleton

	/// <summary>
	/// Order matters: next/previous level, unlocking and the first/last checks all follow this
	/// array, and the theme arrays below index into it.
	/// </summary>
	public static readonly string[] levelSequence = new string[] {
		/*Jungle*/ 				"JungleTutorial", "Jungle", "TreetopWalk" ,
		/*Camping*/ 			"CampingTutorial", "Camping" ,
		/*Farm*/ 				"FarmTutorial", "Farm", "Desert" ,
		/*Suburb*/ 				"SuburbTutorial", "Suburb", "BusStation", "City", "CarBlockades" ,
		/*Snow*/ 				"SnowTutorial", "SnowSki", "SnowMountain" ,
		/*Band*/ 				"Garage", "Studio", "Concert", "Disco", "Festival", "Parade" ,
		/*Beach*/ 				"BeachTutorial", "Beach", "BeachPuzzle", "Islands", "PirateShips" ,
		/*Factory*/ 			"LabTutorial", "Lab", "FactoryTutorial", "Factory", "FactoryPuzzle" 
	};

	/// <summary>
	/// Each theme lists indices into levelSequence, so inserting or removing a level shifts every
	/// later theme. The first index of each theme counts as always unlocked (IsUnlockedLevel), and
	/// the whole list drives that theme's achievement.
	/// </summary>
	public static readonly int[] themeForest = new int[] { 0, 1, 2, 3, 4 };
	public static readonly int[] themeDryLands = new int[] { 5, 6, 7 };
	public static readonly int[] themeCity = new int[] { 8, 9, 10, 11, 12 };
	public static readonly int[] themeSnow = new int[] { 13, 14, 15 };
	public static readonly int[] themeBand = new int[] { 16, 17, 18, 19, 20, 21 };
	public static readonly int[] themeBeach = new int[] { 22, 23, 24, 25, 26 };
	public static readonly int[] themeFactory = new int[] { 27, 28, 29, 30, 31 };

	public const string menuLevelSelection = "Menu-LevelSelection";
	public const string menuInBetween = "Menu-InBetween";
	public const string menuCredits = "Menu-Credits";
	/// <summary>
	/// Checked against the level being left in LoadLevel, so the prompt appears on the way out of
	/// this level.
	/// </summary>
	public const string showRateGameAfterLevel = "Camping"; 	//after the player finishes this level, we show a message in which to rate the game!



	/// <summary>
	/// Read by LoadLevelAfterInBetween once the InBetween menu is done.
	/// </summary>
	public static string levelToLoadAfterInBetween = "";		//data holder that stores (the last used) level-to-load when we change level, we first load a Menu scene before loading the proper level
	public static Findable.Set targetSet = Findable.Set.One;

	/// <summary>
	/// Any scene whose name contains this text is treated as a menu, so level names must not
	/// contain it.
	/// </summary>
	private const string menuString = "Menu";


	/// <summary>
	/// Set when Awake redirects to the saved scene, so exactly one OnSceneLoaded call is ignored.
	/// </summary>
	private bool SkipOnSceneLoaded;




	/// <summary>
	/// A copy that arrives with a later scene destroys itself, so the first instance and its
	/// sceneLoaded registration stay the only ones.
	/// </summary>
	void Awake()
	{
		// If the path from previous LevelManager object still exists
		if (instance != null && instance != this)
			Destroy(gameObject);
		else
		{
			// Delegate for level management
			instance = this;
			DontDestroyOnLoad(gameObject);

			SceneManager.sceneLoaded += OnSceneLoaded;


			SaveGame.VerifyLevels ();

			// In the editor, the Sett.ings asset overrides the saved target set.
			if (Application.isEditor && Sett.ings) {
				targetSet = Sett.ings.targetSetInEditor;
			} else {
				targetSet = SaveGame.GetLastTargetSet ();
			}

			string lastLevel = SaveGame.GetLastLevel ();
			// On startup, jump to the saved scene if it is a known level or the level selection
			// menu. Builds always do this. The editor does it only when Sett.ings exists and
			// playOpenScene is off.
			if (lastLevel != CurrentLevel ()) {
				if (HasLevel (lastLevel) || lastLevel == menuLevelSelection) {
					bool playOpenScene = false;
					if (Application.isEditor && Sett.ings && Sett.ings.playOpenScene) { playOpenScene = true; }

					if (!Application.isEditor || (Sett.ings && playOpenScene == false)) {
						SkipOnSceneLoaded = true;
						SceneManager.LoadScene (lastLevel, LoadSceneMode.Single);
					}
				}
			}
		}
	}

	// avoid the usage of OnLevelWasLoaded()!
	// instead register to SceneManager.sceneLoaded in Awake()





	void Update () {

		// Debug shortcuts run only while LeftShift is held and Sett.ings enables them.
		if (Sett.ings && Sett.ings.enableDebugShortkeys && Input.GetKey (KeyCode.LeftShift)) {
			// Shift+W marks just enough targets to unlock the next level. All targets are cleared
			// first, so TargetsLeftForUnlock reports the full requirement. Then that many targets,
			// taken from the start of the list, are marked found.
			if (Input.GetKeyDown (KeyCode.W)) {
				if (!HasLevel (CurrentLevel ()))
					return;	//don't do stuff when we're not in an actual level currently

				if (Findable.LevelHasTargets ()) {
					foreach (Findable findable in Findable.targets) {
						findable.wasFound = false;
					}

					Debug.Log ("unlocking amount of targets: " + Findable.TargetsLeftForUnlock ());

					//fill in wasFound var of all targets, according to TargetsLeftForUnlock
					int countTargetsLeft = Findable.TargetsLeftForUnlock ();
					for (int i = 0; i < countTargetsLeft; i++) {
						Findable.targets [i].wasFound = true;
					}

					TargetFound (Findable.targets [0]);
					UnlockNextLevel ();
				}
			} else if (Input.GetKeyDown (KeyCode.E)) {
				if (!HasLevel (CurrentLevel ()))
					return;	//don't do stuff when we're not in an actual level currently

				if (Findable.LevelHasTargets ()) {
					foreach (Findable findable in Findable.targets) {
						findable.wasFound = true;
					}
					TargetFound (Findable.targets [0]);
				} else {
					ChallengeCompleted ();
				}
				UnlockNextLevel ();
			} else if (Input.GetKeyDown (KeyCode.R)) {
				if (Findable.targets.Count > 0) {
					foreach (Findable findable in Findable.targets) {
						findable.wasFound = false;
					}
				} else {
					SaveGame.SetLevelChallengeCompleted (CurrentLevel (), false);
				}
				LoadLevel (CurrentLevel ());
			}

			if (Input.GetKeyDown (KeyCode.Period))
				LoadLevel (NextLevel ());
			if (Input.GetKeyDown (KeyCode.Comma))
				LoadLevel (PreviousLevel ());

			if (Input.GetKey (KeyCode.L)) {
				if (Input.GetKeyDown (KeyCode.Alpha0)) {
					LevelManager.LoadLevel (LevelManager.menuLevelSelection);
				} else if (Input.GetKeyDown (KeyCode.Alpha1)) {
					LevelManager.LoadLevel ("Trailer-Band");
				}
			}
		}
	}









	/// <summary>
	/// Called after a target is found. Once no more targets are needed, the level is marked done
	/// for the current target set and the next level is unlocked. The progress UI is always
	/// refreshed and the savegame written.
	/// </summary>
	public static void TargetFound(Findable findable)
	{
		bool allTargetsFound = false;
		if (Findable.TargetsLeftForUnlock() == 0)				//did the player already find enough targets?
		{
			//mark the level as completed!
			SaveGame.SetLevelEnoughFound (CurrentLevel (), true, targetSet);
			allTargetsFound = true;

			//unlock the next level!
			UnlockNextLevel ();
		}

		DetermineProgress (allTargetsFound, false);
		SaveGame.SaveAllData ();
	}


	public static void ChallengeCompleted()
	{
		//mark the level as completed!
		SaveGame.SetLevelChallengeCompleted (CurrentLevel(), true);

		//unlock the next level!
		UnlockNextLevel ();

		DetermineProgress (true, true);
		SaveGame.SaveAllData ();
	}


	/// <summary>
	/// Does nothing on the last level. The savegame entry for the next level is created before its
	/// unlocked flag is set.
	/// </summary>
	private static void UnlockNextLevel()
	{
		if (!CurrentLevelIsLastLevel ())
		{
			if (!SaveGame.HasLevelSessionData (NextLevel ()))
				SaveGame.AddLevelSessionData (NextLevel ());					//create a spot in the savegame for the next level
			if (!SaveGame.GetLevelUnlocked (NextLevel ()))
				SaveGame.SetLevelUnlocked (NextLevel (), true);					//unlock the next level
		}
	}


	/// <summary>
	/// Picks which popup and panel to show. The next level counts as "unlocked just now" whenever
	/// it was never completed, not only on the call that unlocked it.
	/// </summary>
	private static void DetermineProgress(bool unlockedNextLevelNow, bool completedAsChallenge)
	{
		bool currentLevelCompleted = SaveGame.GetLevelCompleted (CurrentLevel (), targetSet);				//was this level already completed in the past?
		bool nextLevelCompleted = CurrentLevelIsLastLevel () ? false : SaveGame.GetLevelCompleted (NextLevel (), targetSet);		//was the next level completed in the past?
		bool setCompleted = SaveGame.GetSetCompleted (targetSet);											//have we just completed this entire set of targets?
		bool unlockedNextLevelJustNow = CurrentLevelIsLastLevel () ? false : !nextLevelCompleted;			//did we just unlock the next level?

		if (currentLevelCompleted)																			//did we already complete this level at least once?
		{
			CheckAllAchievements ();

			// Whole target set done: the last level is stored as the level selection menu, so the
			// next start opens the menu.
			if (setCompleted) {
				//first game completion?
				LevelProgressPopup.instance.OpenForGameCompleted ();
				LevelProgressPanel.instance.ShowCreditsNext ();

				//Google Play achievement
				AchievementManager.instance.UnlockAchievement (AchievementManager.AvailableAchievement.AllTargetsCompleted);
				InBetweenInterface.screenToShow = InBetweenInterface.InBetweenScreen.GameCompleted;

				SaveGame.SetLastLevel (menuLevelSelection);
			} else {
				LevelProgressPopup.instance.Open (!completedAsChallenge, completedAsChallenge, unlockedNextLevelJustNow);
				LevelProgressPanel.instance.ShowLoadLevelButton ();
			}
		} 
		else if (unlockedNextLevelNow)																		//we didn't complete this level before, but unlocked the next level
		{
			LevelProgressPopup.instance.Open (false, false, unlockedNextLevelJustNow);
			LevelProgressPanel.instance.ShowLoadLevelButton ();
		} 
		else																								//we's did not unlock a new level, and didn't complete this level
		{
			// Neither completed nor unlocked: the panel shows either the Next Level button or the
			// number of targets left.
			if (Findable.TargetsLeftForUnlock () <= 0)														//can we unlock a new level in this level when we want?
				LevelProgressPanel.instance.ShowLoadLevelButton ();											//enable Next Level button in LevelProgressPanel
			else
				LevelProgressPanel.instance.ShowTargetsLeft ();												//show Targets left in LevelProgressPanel
		}
	}









	public static void LoadFirstLevel()
	{
		string firstLevelName = levelSequence [0];
		LoadLevel (firstLevelName);
	}
	public static void LoadMenu()
	{
		LoadLevel (menuLevelSelection);
	}
	public static void LoadCredits()
	{
		LoadLevel (menuCredits);
	}
	public static void LoadLevelAfterInBetween()	//called from an InBetween button
	{
		LoadLevel (levelToLoadAfterInBetween);
	}

	//minor helper-method that calls the above LoadLevel-method for next level
	public static void LoadNextLevel (float delay = 0f)
	{
		if (CurrentLevelIsLastLevel ())
			LoadLevel (menuLevelSelection, delay);
		else
			LoadLevel (NextLevel (), delay);
	}
	/// <summary>
	/// A scene that can neither be streamed nor found in the build settings is ignored without
	/// loading anything.
	/// </summary>
	public static void LoadLevel(string levelToLoad, float delay = 0f)
	{
		//can we reach this level?
		if (!Application.CanStreamedLevelBeLoaded (levelToLoad))
		{
			if (SceneUtility.GetBuildIndexByScenePath (levelToLoad) == -1)
			{
				return;
			}
		}

		//save the last position of the camera in the world
		if (!CurrentLevelIsMenu () && SaveGame.HasLevelSessionData (CurrentLevel ()) && SaveGame.GetLastCameraOrthographicSize (CurrentLevel ()) != 0f) {
			SaveGame.SetCameraData (CurrentLevel (), Camera.main.transform.position, Camera.main.orthographicSize);
		}

		//save the session/game that we're going to leave, only if it's not a credits- or InBetween scene (which don't have a target set), UNLESS it's windows, because that doesn't exit the app when quitting and thus doesn't call the OnApplicationPause method
		if (levelToLoad != menuCredits && levelToLoad != menuInBetween) {
			if (Application.platform != RuntimePlatform.WindowsPlayer || (Application.platform == RuntimePlatform.WindowsPlayer && levelToLoad != menuLevelSelection)) {
				if (!SaveGame.GetSetCompleted (targetSet)) {
					SaveGame.SetLastLevel (levelToLoad);
				}
			}
		}

		//do we need to highlight that we want the player to rate the game?
		if (Application.platform == RuntimePlatform.Android
		    && Application.installMode != ApplicationInstallMode.DeveloperBuild
			&& CurrentLevel () == showRateGameAfterLevel
			&& Sett.ings && !Sett.ings.eventMode)
		{
			// Only the first three characters of the versions are compared. For example, a stored
			// "1.2" against version "1.2.7" shows nothing, while "1.2" against "1.3.0" shows the
			// rating screen.
			if (PlayerPrefs2.GetString("RatedGame", "1.0").Substring(0, 3) != Application.version.Substring(0,3)) {
				InBetweenInterface.screenToShow = InBetweenInterface.InBetweenScreen.Rate;
			}
		}

		//is in between obstacles (like rating) triggered/should show
		if (InBetweenInterface.screenToShow != InBetweenInterface.InBetweenScreen.None) {
			//load InBetween screens
			levelToLoadAfterInBetween = levelToLoad;
			ScreenFade.FadeInAndLoadLevel (menuInBetween, delay);
		} else {
			//load the level we want to load
			ScreenFade.FadeInAndLoadLevel (levelToLoad, delay);
		}
	}


	/// <summary>
	/// Loads at once, without the fade or any of the bookkeeping in LoadLevel.
	/// </summary>
	public static void LoadScene(string levelToLoad)
	{
		SaveGame.SaveAllData ();
		SceneManager.LoadScene (levelToLoad);
	}




	//called when another level is loaded (using SceneManager.sceneLoaded which we registered in Awake())
	void OnSceneLoaded(Scene s, LoadSceneMode mode)
	{
		//should we skip this scene?
		if (SkipOnSceneLoaded) {
			SkipOnSceneLoaded = false;
			return;
		}

		//check handled data
		if (mode != LoadSceneMode.Single && mode != LoadSceneMode.Additive) {
			Debug.Log ("Invalid LoadSceneMode (" + mode + "). Fixed it by setting it to 'single'.");
			mode = LoadSceneMode.Single;
		}


		//only if we load the level, and not just when closing an additively loaded level
		if (mode == LoadSceneMode.Single)
		{
			// Loading Additive-InGame fires this callback again in Additive mode, which the Single
			// check above ignores.
			if (CurrentLevelIsMenu ()) { //does not contain the levelString
				CustomCursor.SetCursorVisible (true);
			} else {
				//additively load the InGame scene
				SceneManager.LoadScene ("Additive-InGame", LoadSceneMode.Additive);

				// The additive scene is still loaded for custom levels. Only the savegame entries
				// are skipped.
				if (targetSet == Findable.Set.Custom)
					return;	//don't create savegame spots for custom levels, those aren't saved to savegame


				if (!SaveGame.HasLevelSessionData (s.name))
					SaveGame.AddLevelSessionData (s.name);
				SaveGame.SetLevelVisited (s.name, true);

				//unlock first level
				if (s.name == levelSequence [0])
					SaveGame.SetLevelUnlocked (CurrentLevel (), true);
			}
		}
	}



	public static string CurrentLevel()
	{
		return SceneManager.GetActiveScene().name;
	}

	public static bool CurrectLevelIsFirstLevel()
	{
		return (CurrentLevel () == levelSequence [0]);
	}

	public static bool CurrentLevelIsMenu()
	{
		return CurrentLevel().Contains( menuString );
	}
	public static bool CurrentLevelIsLastLevel()
	{
		return (CurrentLevel() == levelSequence[levelSequence.Length - 1]);
	}

	/// <summary>
	/// True for levels and the level selection menu.
	/// </summary>
	public static bool RequireReloadAfterProgressHack()
	{
		return (HasLevel (CurrentLevel ()) || CurrentLevel () == menuLevelSelection);
	}

	/// <summary>
	/// Requires the active scene to be in levelSequence and not be its first entry.
	/// </summary>
	public static string PreviousLevel()
	{
		return levelSequence [Array.IndexOf (levelSequence, CurrentLevel ()) - 1];
	}
	/// <summary>
	/// The first level returns itself. An unknown name logs an error and returns an empty string.
	/// </summary>
	public static string PreviousLevel(string referenceLevel)
	{
		if (referenceLevel == levelSequence [0])
			return levelSequence [0];
		
		int levelIndex = Array.IndexOf(levelSequence , referenceLevel);
		if (levelIndex == -1) {
			Debug.LogError ("Tried getting a previous level based on a reference level (" + referenceLevel + ") that's not in the required level sequence!");
			return "";
		}

		return levelSequence [levelIndex - 1];
	}

	/// <summary>
	/// Requires the active scene to be in levelSequence and not be its last entry.
	/// </summary>
	public static string NextLevel()
	{
		return levelSequence [Array.IndexOf(levelSequence , CurrentLevel()) + 1];
	}
	/// <summary>
	/// The last level returns itself. An unknown name logs an error and returns an empty string.
	/// </summary>
	public static string NextLevel(string referenceLevel)
	{
		if (referenceLevel == levelSequence [levelSequence.Length - 1])
			return levelSequence [levelSequence.Length - 1];

		int levelIndex = Array.IndexOf(levelSequence , referenceLevel);
		if (levelIndex == -1) {
			Debug.LogError ("Tried getting a next level based on a reference level (" + referenceLevel + ") that's not in the required level sequence!");
			return string.Empty;
		}

		return levelSequence [levelIndex + 1];
	}

	public static string LastLevel()
	{
		return levelSequence [levelSequence.Length - 1];
	}

	//checks to see if our level sequence array has the given level in it
	public static bool HasLevel(string levelName)
	{
		if (Array.IndexOf(levelSequence, levelName) == -1) 
			return false;
		else
			return true;
	}

	//checks if a level is one that should always be unlocked
	public static bool IsUnlockedLevel(string levelName)
	{
		int findLevel = Array.IndexOf (levelSequence, levelName);
		if (themeForest[0] == findLevel
		    || themeDryLands[0] == findLevel
		    || themeCity[0] == findLevel
		    || themeSnow[0] == findLevel
		    || themeBand[0] == findLevel
		    || themeBeach[0] == findLevel
		    || themeFactory[0] == findLevel)
			return true;
		else
			return false;
	}








	/// <summary>
	/// Checks only the achievement of the theme that contains the current level.
	/// </summary>
	private static void CheckAllAchievements()
	{
		//don't bother checking this when we're not in an actual level
		int currentIndex = Array.IndexOf (levelSequence, CurrentLevel ());
		if (currentIndex == -1) {
			Debug.LogWarning ("level isn't in required level sequence. skipping achievements check.");
			return;
		}

		//we finished this particular Forest level, check if we've already defeated them all
		if (Array.IndexOf (themeForest, currentIndex) != -1)
			CheckAchievement (themeForest, AchievementManager.AvailableAchievement.ForestCompleted);
		//are we in DryLands?
		if (Array.IndexOf (themeDryLands, currentIndex) != -1)
			CheckAchievement (themeDryLands, AchievementManager.AvailableAchievement.DryLandsCompleted);
		//are we in City?
		if (Array.IndexOf (themeCity, currentIndex) != -1)
			CheckAchievement (themeCity, AchievementManager.AvailableAchievement.CityCompleted);
		//are we in Factory?
		if (Array.IndexOf (themeFactory, currentIndex) != -1)
			CheckAchievement (themeFactory, AchievementManager.AvailableAchievement.FactoryCompleted);
		//are we at snow?
		if (Array.IndexOf (themeSnow, currentIndex) != -1)
			CheckAchievement (themeSnow, AchievementManager.AvailableAchievement.SnowCompleted);
		//are we on the beach?
		if (Array.IndexOf (themeBeach, currentIndex) != -1)
			CheckAchievement (themeBeach, AchievementManager.AvailableAchievement.BeachCompleted);
		//are we at the discotheque?
		if (Array.IndexOf (themeBand, currentIndex) != -1)
			CheckAchievement (themeBand, AchievementManager.AvailableAchievement.BandCompleted);
	}

	/// <summary>
	/// Unlocks the achievement when every level of the theme is completed for the current target
	/// set. It can be called again on later completions.
	/// </summary>
	private static void CheckAchievement(int[] themeArray, AchievementManager.AvailableAchievement achievement)
	{
		bool allCompleted = true;
		for (int i = 0; i < themeArray.Length; i++)
		{
			if (!SaveGame.GetLevelCompleted (levelSequence [themeArray [i]], targetSet))
			{
				allCompleted = false;
				break;
			}
		}

		if (allCompleted)
			AchievementManager.instance.UnlockAchievement (achievement);
	}






	/// <summary>
	/// Unlike LoadLevel, this saves the camera without checking the stored orthographic size.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		//save when pausing the game
		if (pauseStatus) {	//save all data when we leave the app

			//save the last position of the camera in the world
			if (!CurrentLevelIsMenu () && SaveGame.HasLevelSessionData (CurrentLevel ()))
				SaveGame.SetCameraData (CurrentLevel (), Camera.main.transform.position, Camera.main.orthographicSize);

			SaveGame.SaveAllData ();
		}
	}

	/// <summary>
	/// Quitting goes through the same save path as pausing.
	/// </summary>
	void OnApplicationQuit()
	{
		//save the last position of the camera in the world
		OnApplicationPause (true);
	}
}
