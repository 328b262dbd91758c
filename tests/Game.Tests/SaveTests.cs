/*
 * Exercises the save layer end to end. Progress and level sessions are written to targets.data and
 * sessions.data under dataPath and read back after a restart. The tests also cover cleaning them
 * with the verify calls, merging a second save into the first, forcing and resetting levels, and
 * keeping an unreadable file intact. Most tests either boot the first level and change
 * Findable.targets in memory, or write raw JSON with WriteSave before anything is loaded, so the
 * save code starts from exactly that text. Names such as Removed, Gone or Nowhere are levels and
 * sets the game does not have, and they drive the drop, fallback and error paths.
 */
using System.IO;
using UnityEngine;
using Xunit;
using FindableData = SaveGame.FindableData;
using LevelSessionData = SaveGame.LevelSessionData;

public class SaveTests : GameTest
{
    /// <summary>
    /// Builds one set-One findable entry in the JSON shape of targets.data. For example,
    /// Find("Farm", "B", false) yields a Farm entry named B whose found field is the literal false.
    /// </summary>
    static string Find(string level, string name, bool found)
    {
        return "{\"level\":\"" + level + "\",\"setString\":\"One\",\"name\":\"" + name + "\",\"found\":" + (found ? "true" : "false") + "}";
    }

    /// <summary>
    /// Writes the raw save text before boot, so the next load reads exactly these strings. A null
    /// sessions argument leaves sessions.data untouched.
    /// </summary>
    void WriteSave(string targets, string sessions)
    {
        File.WriteAllText(Path.Combine(dataPath, "targets.data"), targets);
        if (sessions != null) File.WriteAllText(Path.Combine(dataPath, "sessions.data"), sessions);
    }

    [Fact]
    public void ProgressAndPrefsAreWrittenAndReadBackAfterARestart()
    {
        Boot();
        // Marks the second of the level's targets found in memory, so the saved entry for Target2
        // must carry found true.
        Findable.targets[1].wasFound = true;
        SaveGame.SaveAllData();
        // The preference is set after SaveAllData has run, yet it is still read back after the
        // restart.
        PlayerPrefs2.SetInt("VibrationsEnabled", 0);
        Assert.Contains("\"name\":\"Target2\",\"found\":true", ReadData("targets.data"));

        Restart();
        Assert.Equal(0, PlayerPrefs2.GetInt("VibrationsEnabled", 1));
        // These queries run before the second Boot, so the found count and the unlock come from
        // the files on disk and not from live level objects.
        Assert.Equal(1, SaveGame.GetFindablesFoundCount("JungleTutorial", Findable.Set.One));
        Assert.True(SaveGame.GetLevelUnlocked("JungleTutorial"));
        Boot();
        Assert.True(Findable.targets.Find(f => f.name == "Target2").wasFound);
    }

    [Fact]
    public void UnlockAmountFollowsTheTargetCountAndTheLevelOverride()
    {
        // Worked pairs of target count and unlock amount: 4 and 7 both need 4, 8 needs 5, 11 needs
        // 6 and 20 needs 14.
        Assert.Equal(4, Findable.GetUnlockAmountForTargetCount(4));
        Assert.Equal(4, Findable.GetUnlockAmountForTargetCount(7));
        Assert.Equal(5, Findable.GetUnlockAmountForTargetCount(8));
        Assert.Equal(6, Findable.GetUnlockAmountForTargetCount(11));
        Assert.Equal(14, Findable.GetUnlockAmountForTargetCount(20));

        Boot();
        // With one target of the first level found, two more are still needed. The override below
        // lowers the need to one, which that single find already meets.
        Findable.targets[0].wasFound = true;
        Assert.Equal(2, Findable.TargetsLeftForUnlock());
        LevelResources.instance.overrideTargetsToBeFound = true;
        LevelResources.instance.targetsToBeFound = 1;
        Assert.Equal(0, Findable.TargetsLeftForUnlock());
    }

    [Fact]
    public void VerifyLevelsDropsUnknownLevelsUnlocksThemeStartsAndRecountsEnoughFound()
    {
        // Jungle has both of its entries found, while Farm has one of two. The Removed session and
        // the Removed last level name a level the game does not have.
        WriteSave("{\"findableData\":[" + Find("Jungle", "A", true) + "," + Find("Jungle", "B", true) + "," + Find("Farm", "A", true) + "," + Find("Farm", "B", false) + "]}",
            "{\"lastLevelName\":\"Removed\",\"levelSessions\":[{\"level\":\"Removed\"},{\"level\":\"FarmTutorial\"},{\"level\":\"Jungle\"},{\"level\":\"Farm\"}]}");
        SaveGame.VerifyLevels();

        Assert.False(SaveGame.HasLevelSessionData("Removed"));
        // The verify unlocks FarmTutorial, while Jungle, which only has a session, stays locked.
        Assert.True(SaveGame.GetLevelUnlocked("FarmTutorial"));
        Assert.False(SaveGame.GetLevelUnlocked("Jungle"));
        Assert.True(SaveGame.GetLevelEnoughFound("Jungle", Findable.Set.One));
        Assert.False(SaveGame.GetLevelEnoughFound("Farm", Findable.Set.One));
        // An unknown last level falls back to the level selection menu.
        Assert.Equal("Menu-LevelSelection", SaveGame.GetLastLevel());
    }

    [Fact]
    public void MergeKeepsTheMostProgressOfBothSaves()
    {
        var ownTargets = new SaveGame.FindableDataContainer { findableData = new[] { new FindableData { level = "Farm", name = "T1", found = false } } };
        var ownSessions = new SaveGame.LevelSessionDataContainer { lastLevelName = "Jungle", levelSessions = new[] { new LevelSessionData("Farm") } };
        var newTargets = new SaveGame.FindableDataContainer { findableData = new[] { new FindableData { level = "Farm", name = "T1", found = true }, new FindableData { level = "Farm", name = "T2" } } };
        var newSession = new LevelSessionData("Farm") { unlocked = true, visited = true };
        newSession.SetEnoughFound(Findable.Set.Two, true);
        var newSessions = new SaveGame.LevelSessionDataContainer { lastLevelName = "Farm", levelSessions = new[] { newSession, new LevelSessionData("Desert") } };

        // Own T1 was not found and the new one was, so the merge keeps found. T2 and Desert exist
        // only in the new save and are added to own.
        Assert.True(SaveGame.MergeSaveData(ownTargets, ownSessions, newTargets, newSessions));
        Assert.True(ownTargets.HasFindableData("Farm", "T1").found);
        Assert.NotNull(ownTargets.HasFindableData("Farm", "T2"));
        LevelSessionData farm = ownSessions.GetData("Farm");
        Assert.True(farm.unlocked && farm.visited && farm.GetEnoughFound(Findable.Set.Two));
        // Set flags merge one by one: Set Two comes from the new session, and Set One is off in
        // both saves, so it stays off.
        Assert.False(farm.GetEnoughFound(Findable.Set.One));
        Assert.NotNull(ownSessions.GetData("Desert"));
        Assert.Equal("Farm", ownSessions.lastLevelName);

        // A merge that brings no further progress reports false.
        Assert.False(SaveGame.MergeSaveData(ownTargets, ownSessions, newTargets, new SaveGame.LevelSessionDataContainer { lastLevelName = "Jungle" }));
        var lost = new SaveGame.LevelSessionDataContainer { lastLevelName = "Gone" };
        // Null target containers are accepted on both sides. An unknown last level on both sides
        // is replaced by the level selection menu, and that change counts as a merge.
        Assert.True(SaveGame.MergeSaveData(null, lost, null, new SaveGame.LevelSessionDataContainer { lastLevelName = "AlsoGone" }));
        Assert.Equal("Menu-LevelSelection", lost.lastLevelName);
    }

    [Fact]
    public void ForceAllFoundMarksAThemeAndVerifyFindablesFollows()
    {
        WriteSave("{\"findableData\":[" + Find("JungleTutorial", "OldTarget", false) + "]}", null);
        Boot();
        // The saved OldTarget has no findable in the booted level, so loading drops it and logs
        // this line.
        Assert.Contains("Removing saved data for old target: OldTarget", string.Join("\n", log));
        SaveGame.ForceAllFoundForSet("Nowhere");
        Assert.Contains("Couldn't find a set named Nowhere", Errors);
        SaveGame.ForceAllFoundForSet("Forest");
        foreach (int i in LevelManager.themeForest)
        {
            string level = LevelManager.levelSequence[i];
            // Each Forest level index is mapped through levelSequence, and every such level must
            // end up unlocked, forced and enough-found for set One.
            Assert.True(SaveGame.GetLevelUnlocked(level) && SaveGame.GetLevelForceAllFound(level) && SaveGame.GetLevelEnoughFound(level, Findable.Set.One));
        }
        // The force creates no session for levels outside the Forest theme.
        Assert.False(SaveGame.HasLevelSessionData("FarmTutorial"));

        // Once verified, the JungleTutorial found count must equal its total, so every target
        // counts as found.
        SaveGame.VerifyFindables("JungleTutorial");
        Assert.Equal(SaveGame.GetFindablesTotalCount("JungleTutorial", Findable.Set.One), SaveGame.GetFindablesFoundCount("JungleTutorial", Findable.Set.One));
    }

    [Fact]
    public void ResetLevelClearsFindsAndCompletionButKeepsTheUnlock()
    {
        Boot();
        foreach (Findable f in Findable.targets) f.wasFound = true;
        SaveGame.SetLevelEnoughFound("JungleTutorial", true, Findable.Set.One);
        // The level counts as completed while its set does not, since no other level of set One
        // was finished here.
        Assert.True(SaveGame.GetLevelCompleted("JungleTutorial", Findable.Set.One));
        Assert.False(SaveGame.GetSetCompleted(Findable.Set.One));

        SaveGame.ResetLevel("JungleTutorial", Findable.Set.One);
        Assert.Equal(0, SaveGame.GetFindablesFoundCount("JungleTutorial", Findable.Set.One));
        Assert.False(SaveGame.GetLevelEnoughFound("JungleTutorial", Findable.Set.One));
        Assert.False(SaveGame.GetLevelCompleted("JungleTutorial", Findable.Set.One));
        // The reset clears the finds and the enough-found flag, but the unlock and the visited
        // flag survive.
        Assert.True(SaveGame.GetLevelUnlocked("JungleTutorial") && SaveGame.GetLevelVisited("JungleTutorial"));

        // An auto-solved level stays reset when it is verified again.
        SaveGame.ForceAllFoundInLevel("JungleTutorial");
        SaveGame.ResetLevel("JungleTutorial", Findable.Set.One);
        SaveGame.VerifyFindables("JungleTutorial");
        Assert.Equal(0, SaveGame.GetFindablesFoundCount("JungleTutorial", Findable.Set.One));
    }

    [Fact]
    public void ASaveFileThatCannotBeReadIsNotOverwritten()
    {
        string saved = "{\"findableData\":[" + Find("Jungle", "Target1", true) + "]}";
        WriteSave(saved, null);
        // FileShare.None holds the file open exclusively, so the read during boot fails with an
        // IOException.
        using (new FileStream(Path.Combine(dataPath, "targets.data"), FileMode.Open, FileAccess.Read, FileShare.None))
        {
            Boot();
        }
        Assert.Contains("IOException", Errors);
        // After a failed read, saving must leave the file byte for byte as written, or the
        // progress that could not be read would be replaced.
        Findable.targets[0].wasFound = true;
        SaveGame.SaveAllData();
        Assert.Equal(saved, ReadData("targets.data"));
    }

    [Fact]
    public void ALevelWithoutFindablesIsCompletedByItsChallenge()
    {
        // BeachPuzzle is given a session by hand. With no findables, being unlocked and visited is
        // not enough; only the challenge completes it.
        SaveGame.AddLevelSessionData("BeachPuzzle");
        SaveGame.SetLevelUnlocked("BeachPuzzle", true);
        SaveGame.SetLevelVisited("BeachPuzzle", true);
        Assert.False(SaveGame.GetLevelCompleted("BeachPuzzle", Findable.Set.One));
        SaveGame.SetLevelChallengeCompleted("BeachPuzzle", true);
        Assert.True(SaveGame.GetLevelCompleted("BeachPuzzle", Findable.Set.One));
    }

    [Fact]
    public void NextAndPreviousLevelsStopAtTheEndsOfTheSequence()
    {
        // JungleTutorial starts the sequence and FactoryPuzzle ends it, so stepping past either
        // end returns the same level.
        Assert.Equal("Jungle", LevelManager.NextLevel("JungleTutorial"));
        Assert.Equal("FactoryPuzzle", LevelManager.NextLevel("FactoryPuzzle"));
        Assert.Equal("JungleTutorial", LevelManager.PreviousLevel("JungleTutorial"));
        Assert.Equal("Jungle", LevelManager.PreviousLevel("TreetopWalk"));
        // An unknown level gives an empty name and logs an error rather than throwing.
        Assert.Equal("", LevelManager.NextLevel("Nowhere"));
        Assert.Contains("not in the required level sequence", Errors);
        // Asserted here: SnowTutorial is open without progress, while SnowSki is not.
        Assert.True(LevelManager.IsUnlockedLevel("SnowTutorial"));
        Assert.False(LevelManager.IsUnlockedLevel("SnowSki"));
    }
}
