/*
 * Keeps one persistent component that maps each achievement enum value to a fixed id string and
 * hands that id to SteamManager to unlock it. It can also open the Steam overlay on its
 * achievements page. Callers reach it through the static instance field.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    public enum AvailableAchievement
    {
        ForestCompleted, DryLandsCompleted, CityCompleted, SnowCompleted, BandCompleted, BeachCompleted, FactoryCompleted, AllTargetsCompleted,
    }

    public static AchievementManager instance;

    private void Awake()
    {
        // When a second copy wakes up, only that component is destroyed, not its GameObject, so
        // the first instance stays the one stored in the static field.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }

        instance = this;
        // Keeps the singleton's GameObject alive across scene loads so unlocks work from any
        // scene.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
    }

    public void OpenAchievementUI()
    {
        Steamworks.SteamFriends.ActivateGameOverlay("Achievements");
    }

    /// <summary>
    /// Each declared member has one id; a value outside them, such as one cast from an int, reaches
    /// default and yields null.
    /// </summary>
    private string GetAchievementId(AvailableAchievement achievement)
    {
        switch (achievement)
        {
            case AvailableAchievement.ForestCompleted:
                return "forestthemecompleted";

            case AvailableAchievement.DryLandsCompleted:
                return "drylandsthemecompleted";

            case AvailableAchievement.CityCompleted:
                return "citythemecompleted";

            case AvailableAchievement.SnowCompleted:
                return "snowthemecompleted";

            case AvailableAchievement.BandCompleted:
                return "bandthemecompleted";

            case AvailableAchievement.BeachCompleted:
                return "beachthemecompleted";

            case AvailableAchievement.FactoryCompleted:
                return "factorythemecompleted";

            case AvailableAchievement.AllTargetsCompleted:
                return "alltargetsfound";

            default:
                return null;
        }
    }

    /// <summary>
    /// For example, BeachCompleted becomes "beachthemecompleted", which is then passed on unchanged
    /// to SteamManager.SetAchievementUnlocked.
    /// </summary>
    public void UnlockAchievement(AvailableAchievement achievement)
    {
        string achId = GetAchievementId(achievement);
        TryUnlockAchievement(achId);
    }

    private void TryUnlockAchievement(string achievementId)
    {
        SteamManager.SetAchievementUnlocked(achievementId);
    }
}
