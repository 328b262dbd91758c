using UnityEngine;

//this script is added to a gameobject with a Button component, to be able to call a function on a scripting object that contained a gameobject's LevelManager that isn't available through the Inspector
public class LoadLevelHelper : MonoBehaviour 
{
	public float loadLevelDelay = 0f;

	public void LoadNextLevel()
	{
		if (LevelManager.instance)
			LevelManager.LoadNextLevel (loadLevelDelay);
		else
			Debug.Log ("No LevelManager was found, so we can't load a level!");
	}

	/// <summary>
	/// Returns early when the challenge is already recorded, so the popup and the save are not
	/// repeated. Session data is checked first, so the flag is read only for levels that have a
	/// savegame entry.
	/// </summary>
	public void FinishChallenge()
	{
		//if we already tagged this as completed, we don't need to do so again
		if (SaveGame.HasLevelSessionData (LevelManager.CurrentLevel ()) && SaveGame.GetLevelChallengeCompleted (LevelManager.CurrentLevel()))
			return;

		//report to score system that this level was completed!
		if (LevelManager.instance)
			LevelManager.ChallengeCompleted ();
		else
			Debug.Log ("No LevelManager was found, so we can't finish this challenge!");
	}
}
