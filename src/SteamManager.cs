using UnityEngine;

[DisallowMultipleComponent]
class SteamManager : MonoBehaviour
{
  public static void SetAchievementUnlocked(string achievementId)
  {
    Steamworks.SteamUserStats.SetAchievement(achievementId);
    Steamworks.SteamUserStats.StoreStats();
  }

  static SteamManager instance;

  private void Awake()
  {
    // Removes only this component as soon as it awakes. The GameObject stays.
    Destroy(this);
  }

  // OnDestroy gets called when a script is unloaded, in this case
  // when we shutdown.
  private void OnDestroy()
  {
    if (instance != this)
    {
      return;
    }

    // Mark as NULL, so it can be recreated if necessary
    instance = null;
  }

}
