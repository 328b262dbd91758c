/*
 * Checks the start-up path: a boot opens the first level with the additive in-game scene and its
 * three targets, records it as the last level, and a later boot resumes at whichever level was
 * saved last. Persistent managers must survive a level load as one single instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootsTheFirstLevelWithItsInterfaceAndResumesAtTheSavedLevel()
    {
        Boot();
        Assert.Equal("JungleTutorial", ActiveScene);
        Assert.True(SceneManager.GetSceneByName("Additive-InGame").isLoaded);
        Assert.NotNull(InGameInterface.instance);
        Assert.Equal(3, Findable.targets.Count);
        Assert.Contains("\"lastLevelName\":\"JungleTutorial\"", ReadData("sessions.data"));

        // Saving Farm as the last level makes the next boot open Farm instead of the first level.
        SaveGame.SetLastLevel("Farm");
        SaveGame.SaveAllData();
        Restart();
        Boot();
        Assert.Equal("Farm", ActiveScene);
        Assert.True(SceneManager.GetSceneByName("Additive-InGame").isLoaded);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void DuplicatePersistentObjectsDestroyThemselves()
    {
        Boot();
        LevelManager first = LevelManager.instance;
        // Loading another level keeps the original LevelManager, and any second copy that comes
        // with the new scene removes itself.
        LevelManager.LoadLevel("Jungle");
        Program.Frames(120);
        Assert.Equal("Jungle", ActiveScene);
        Assert.Same(first, LevelManager.instance);
        Assert.Single(Object.FindObjectsOfType<LevelManager>());
        Assert.Single(Object.FindObjectsOfType<Sett>());
    }
}
