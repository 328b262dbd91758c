/*
 * Checks features outside the main play loop: platform achievements and their save queue, the
 * store licence screen, the timed statement screen, event mode's idle reset and save wiping, the
 * show countdown, and the debug and trailer shortcuts. Each test boots a scene and drives it with
 * key commands, clicks and frame waits. It then reads back static game state, the log, the Errors
 * text or the save files. The constructor clears the recorded achievements and overlays and the
 * pending in-between screen, because these are static and would otherwise carry over between
 * tests. Wait turns seconds into frames, so the timings here are counted at 60 frames a second.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExtraTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test.
    /// </summary>
    public ExtraTests()
    {
        SteamUserStats.achievements.Clear();
        SteamUserStats.storedAchievements.Clear();
        SteamFriends.overlaysOpened.Clear();
        InBetweenInterface.screenToShow = InBetweenInterface.InBetweenScreen.None;
    }

    /// <summary>
    /// Joins the key names with spaces into one command, so LeftShift, L and Alpha1 become "key
    /// LeftShift L Alpha1". The shortcut tests treat the listed keys as one combination.
    /// </summary>
    static void Keys(params KeyCode[] keys) { Program.Run("key " + string.Join(" ", keys)); }
    /// <summary>
    /// Rounds to whole frames at 60 per second: 1.5 s is 90 frames, 0.2 s is 12 and 2.8 s is 168.
    /// </summary>
    static void Wait(float seconds) { Program.Frames(Mathf.RoundToInt(seconds * 60f)); }
    /// <summary>The first level, the debug shortcuts turned on by D+F+G+H, then Shift+L+1 to the trailer.</summary>
    static void BootTrailer()
    {
        Boot();
        Keys(KeyCode.D, KeyCode.F, KeyCode.G, KeyCode.H);
        Keys(KeyCode.LeftShift, KeyCode.L, KeyCode.Alpha1);
        Wait(1f);
        Assert.Equal(Scenes.TrailerBand, ActiveScene);
    }

    static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>Forces a theme complete, then the level's last target is found by a tap.</summary>
    void CompleteThemeWithOneFind(string set, string level)
    {
        // The rest of the set is marked found first, so this one target is the last find the theme
        // needs. Index 2 is reset to unfound and then clicked. That needs at least three targets
        // in the level, and it makes the completion come from a real find rather than from the
        // forced save.
        SaveGame.ForceAllFoundForSet(set);
        LevelManager.LoadLevel(level);
        Wait(1.5f);
        Assert.Equal(level, ActiveScene);
        Findable.targets[2].wasFound = false;
        ClickWorld(Findable.targets[2].transform.position);
    }

    // ---- achievements ----

    [Fact]
    public void CompletingAThemeUnlocksAndStoresItsAchievementAndTheOverlayOpensOnAchievements()
    {
        Boot();
        CompleteThemeWithOneFind("Forest", "JungleTutorial");
        // The achievement is checked in the stored list, not only the unlocked one.
        Assert.Equal(new[] { "forestthemecompleted" }, SteamUserStats.storedAchievements.ToArray());

        AchievementManager.instance.OpenAchievementUI();
        Assert.Equal(new[] { "Achievements" }, SteamFriends.overlaysOpened.ToArray());
        Assert.Equal("", Errors);
    }

    [Fact]
    public void EachThemeUnlocksOnlyItsOwnAchievementAndTheWholeSetUnlocksAllTargetsFound()
    {
        Boot();
        Wait(1f);
        foreach (Vector3 target in Scenes.TargetPositions) ClickWorld(target);
        Assert.True(SaveGame.GetLevelCompleted("JungleTutorial", Findable.Set.One));
        // Completing just the tutorial level by hand unlocks nothing.
        Assert.Empty(SteamUserStats.achievements);   // one level of the theme is not the theme

        var themes = new[] { ("DryLands", "Desert", "drylandsthemecompleted"), ("City", "Suburb", "citythemecompleted"),
            ("Snow", "SnowSki", "snowthemecompleted"), ("Band", "Concert", "bandthemecompleted"),
            ("Beach", "Islands", "beachthemecompleted"), ("Factory", "Lab", "factorythemecompleted") };
        // Each theme appends exactly its own id at the end of the list. After six themes there are
        // six entries, and the all-targets achievement is still missing.
        foreach (var (set, level, id) in themes)
        {
            CompleteThemeWithOneFind(set, level);
            Assert.Equal(id, SteamUserStats.achievements.Last());
        }
        Assert.Equal(6, SteamUserStats.achievements.Count);
        Assert.DoesNotContain("alltargetsfound", SteamUserStats.achievements);

        // Forest is the seventh theme. Completing it adds the all-targets achievement, resets the
        // last level to the level selection and queues the game-completed screen.
        CompleteThemeWithOneFind("Forest", "Camping");
        Assert.Contains("forestthemecompleted", SteamUserStats.achievements);
        Assert.Contains("alltargetsfound", SteamUserStats.storedAchievements);
        Assert.Equal("Menu-LevelSelection", SaveGame.GetLastLevel());
        Assert.Equal(InBetweenInterface.InBetweenScreen.GameCompleted, InBetweenInterface.screenToShow);
        // Cleared here as well, so the pending screen does not stay set after the test.
        InBetweenInterface.screenToShow = InBetweenInterface.InBetweenScreen.None;
    }

    [Fact]
    public void TheAchievementQueueKeepsEachIdOnceAcrossARestartUntilRemoved()
    {
        SaveGame.AddAchievementToUnlock("citythemecompleted");
        SaveGame.AddAchievementToUnlock("snowthemecompleted");
        // Adding an id that is already queued only logs it, and the queue keeps a single copy.
        SaveGame.AddAchievementToUnlock("citythemecompleted");
        Assert.Contains("Log: Achievement citythemecompleted already in save file", log);
        SaveGame.SaveAchievementData();
        SaveGame.SaveAllData();
        // The queue is saved apart from the targets and sessions files: neither file holds the
        // snow id after both saves.
        Assert.DoesNotContain("snow", ReadData("targets.data") + ReadData("sessions.data"));

        Restart();
        // After Restart the queue is read back in the order added, without the duplicate.
        Assert.Equal(new[] { "citythemecompleted", "snowthemecompleted" }, SaveGame.GetAchievementsToUnlock().Select(a => a.achievementId));
        SaveGame.RemoveAchievementData("citythemecompleted");
        Assert.False(SaveGame.HasAchievementData("citythemecompleted"));
        Assert.True(SaveGame.HasAchievementData("snowthemecompleted"));
        // Clearing all data also empties the queue.
        SaveGame.ClearAllData();
        Assert.Empty(SaveGame.GetAchievementsToUnlock());
    }

    // ---- the store's licence check ----

    [Fact]
    public void TheLicenceCheckIsRefusedAndShowsItsOverlayAndNeverLoadsTheFirstLevel()
    {
        // Boots straight into the licence scene, whose result here is the refusal LicenseNo. The
        // overlay, button, label and debug text are all set on boot.
        Boot(Scenes.TapTap);
        TapTapImplementation check = Find<TapTapImplementation>();
        Assert.True(check.TapTapOverlay.gameObject.activeSelf);
        Assert.True(check.TapTapButton.gameObject.activeSelf);
        Assert.Equal("游戏未激活， 请前往TapTap购买此游戏", check.TapTapLabel.text);
        Assert.Equal("打开TapTap", check.TapTapButton.GetComponentInChildren<Text>().text);
        Assert.Equal("TapTap license result: LicenseNo", check.DebugText.text);

        // The button's screen point is used for a real click. Ten seconds later (600 frames) the
        // scene still has not moved on.
        Vector2 button = Scenes.ScreenPoint((RectTransform)check.TapTapButton.transform);
        Program.Click(button.x, button.y);
        Wait(10f);
        Assert.Equal(Scenes.TapTap, ActiveScene);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void EachRefusingLicenceResultHasItsMessageAndAnUnknownOneNone()
    {
        Boot(Scenes.TapTap);
        TapTapImplementation check = Find<TapTapImplementation>();
        // Both the result field and the processing method are private, so reflection sets the
        // result and reruns the processing for each case.
        FieldInfo result = typeof(TapTapImplementation).GetField("tapTapLicenseResult", BindingFlags.Instance | BindingFlags.NonPublic);
        MethodInfo process = typeof(TapTapImplementation).GetMethod("ProcessTapTapResult", BindingFlags.Instance | BindingFlags.NonPublic);
        var cases = new[] { (1, "TapTapNotInstalled", "本游戏需要最新版TapTap服务支持， 请下载最新版本TapTap", "下载TapTap"),
            (3, "LicenseServiceUnavailable", "TapTap服务启动失败， 请打开TapTap并从TapTap中重新启动游戏", "打开TapTap"),
            (7, "7", "", "") };
        // The texts are blanked before each case, so the asserts show what this run wrote. Value 7
        // prints as the bare number, as an enum does for a value without a name, and that run
        // leaves both texts empty.
        foreach (var (value, name, message, caption) in cases)
        {
            check.TapTapLabel.text = "";
            check.TapTapButton.GetComponentInChildren<Text>().text = "";
            result.SetValue(check, Enum.ToObject(result.FieldType, value));
            process.Invoke(check, null);
            Assert.Equal("TapTap license result: " + name, check.DebugText.text);
            Assert.Equal(message, check.TapTapLabel.text);
            Assert.Equal(caption, check.TapTapButton.GetComponentInChildren<Text>().text);
        }
        Wait(1f);
        Assert.Equal(Scenes.TapTap, ActiveScene);
    }

    // ---- the anti-addiction statement ----

    [Fact]
    public void TheAntiAddictionStatementShowsForItsTimeThenTheFirstLevelLoads()
    {
        Boot(Scenes.AntiAddiction);
        // At 2.8 s (168 frames) the statement is still showing. After 0.3 s more (186 frames, 3.1
        // s) the first level has loaded, so the switch falls between the two.
        Wait(2.8f);
        Assert.Equal(Scenes.AntiAddiction, ActiveScene);
        Wait(0.3f);
        Assert.Equal("JungleTutorial", ActiveScene);
        Assert.NotNull(InGameInterface.instance);
        Assert.Equal("", Errors);
    }

    // ---- event mode ----

    [Fact]
    public void InEventModeAnIdlePlayerIsResetToTheFirstLevelWithTheSavesCleared()
    {
        Boot(Scenes.EventMode);
        // Booting this scene turns event mode on, goes on to the first level and shows the demo
        // panel for less than 1.5 s.
        Assert.True(Sett.ings.eventMode);
        Assert.Equal("JungleTutorial", ActiveScene);
        Assert.True(InGameInterface.instance.demoPanel.activeSelf);
        Wait(1.5f);
        Assert.False(InGameInterface.instance.demoPanel.activeSelf);
        Wait(1f);   // the fade out redone after the demo
        ClickWorld(Scenes.TargetPositions[0]);
        // The find is saved at once. The targets file is read as text and searched for the found
        // flag directly.
        Assert.Contains("\"found\":true", ReadData("targets.data"));
        // Kept so it can be compared with the instance after the reset, which the reload replaces.
        EventResetCheck reset = EventResetCheck.instance;
        // 25.5 s after the click the notice counts 5. Six seconds later the first level is
        // reloaded with a new checker, and the found flag is gone from the save.
        Wait(25.5f);
        Assert.True(reset.noticePanel.activeSelf);
        Assert.Equal("Resetting in 5...", reset.resetHeader.text);
        Wait(6f);
        Assert.Equal("JungleTutorial", ActiveScene);
        Assert.NotSame(reset, EventResetCheck.instance);
        Assert.DoesNotContain("\"found\":true", ReadData("targets.data"));
        Assert.False(Findable.targets[0].wasFound);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TheResetCountsFromTheLastInputOrALevelsStartButNotOnAnUntouchedFirstLevel()
    {
        Boot(Scenes.EventMode);
        // 40 s on the untouched first level show no notice. Loading another level starts the count
        // without any input.
        Wait(40f);
        Assert.False(EventResetCheck.instance.noticePanel.activeSelf);   // first level: idle until some input
        LevelManager.LoadLevel("Jungle");
        Wait(1f);
        EventResetCheck reset = EventResetCheck.instance;
        Wait(19f);
        Assert.False(reset.noticePanel.activeSelf);
        Keys(KeyCode.Space);     // input puts the count back
        // Space restarts the count: there is no notice 19.5 s after it and one at 20.5 s reading
        // 10. With the 5 read 25.5 s after a click in the test above, this fits a notice after 20
        // s without input and a reset at 30 s.
        Wait(19.5f);
        Assert.False(reset.noticePanel.activeSelf);
        Wait(1f);
        Assert.True(reset.noticePanel.activeSelf);
        Assert.Equal("Resetting in 10...", reset.resetHeader.text);
        // A click near the corner hides the notice and keeps the level. 31 s later, with no more
        // input, the game is back on the first level.
        Program.Click(10f, 1000f);
        Assert.False(reset.noticePanel.activeSelf);
        Assert.Equal("Jungle", ActiveScene);
        Wait(31f);
        Assert.Equal("JungleTutorial", ActiveScene);

        Restart();
        // A plain boot shows no demo, and the checker is disabled.
        Boot();     // not in event mode: no demo, no reset
        Assert.False(InGameInterface.instance.demoPanel.activeSelf);
        Assert.False(EventResetCheck.instance.enabled);
    }

    [Fact]
    public void PausingOrQuittingInEventModeWipesTheSavesAndWhitensAndComingBackRestarts()
    {
        Boot(Scenes.EventMode);
        Wait(2.5f);
        ClickWorld(Scenes.TargetPositions[0]);
        LevelManager.LoadLevel("Jungle");
        Wait(1f);
        Image white = Find<ScreenFade>().image;
        Assert.False(white.enabled);
        // Pausing turns the fade on fully opaque and clears the saved finds at once. Unpausing
        // reloads the first level within two frames.
        Engine.SendMessageToAll("OnApplicationPause", true);
        Assert.True(white.enabled);
        Assert.Equal(1f, white.color.a);
        Assert.Equal(0, SaveGame.GetFindablesFoundCount("JungleTutorial", Findable.Set.One));
        Engine.SendMessageToAll("OnApplicationPause", false);
        Program.Frames(2);
        Assert.Equal("JungleTutorial", ActiveScene);

        Wait(1f);
        ClickWorld(Scenes.TargetPositions[0]);
        Assert.Contains("\"found\":true", ReadData("targets.data"));
        // Looked up again because the reload brought a new ScreenFade; the earlier reference came
        // from the level before the reload.
        white = Find<ScreenFade>().image;
        // Quitting wipes the finds from the targets file and whitens the screen, as pausing does.
        Program.Quit();
        Assert.DoesNotContain("\"found\":true", ReadData("targets.data"));
        Assert.True(white.enabled);
    }

    [Fact]
    public void TheShowCountdownRunsOnItsTextsAndTheKeypadMovesIt()
    {
        BootTrailer();
        CountdownTimer timer = Find<CountdownTimer>();
        Wait(1f);
        // After 1 s the count shows one minute and 36 to 38 seconds; the range allows for frame
        // timing. KeypadPlus adds one minute, so fifteen KeypadMinus presses taking 02m 3Xs to 00m
        // 0Xs remove 150 s, or 10 s a press.
        Assert.Matches("^01m, 3[6-8]s$", timer.timerText.text);
        Keys(KeyCode.KeypadPlus);
        Assert.Matches("^02m, 3[6-8]s$", timer.timerText.text);
        Assert.Equal("The show starts in", timer.showStartsText.text);
        for (int i = 0; i < 15; i++) Keys(KeyCode.KeypadMinus);
        Assert.Matches("^00m, 0[6-8]s$", timer.timerText.text);
        // Nine more seconds pass zero: the header and the text switch to the starting messages and
        // stay there.
        Wait(9f);
        Assert.Equal("Show starts", timer.showStartsText.text);
        Assert.Equal("any time now!!!", timer.timerText.text);
        Wait(1f);
        Assert.Equal("any time now!!!", timer.timerText.text);
        Keys(KeyCode.KeypadPlus);
        // After the start, KeypadPlus gives exactly 00m, 59s. Six KeypadMinus presses take off 60
        // s, past zero, and the start text returns.
        Assert.Equal("00m, 59s", timer.timerText.text);
        // Counted down past zero by the keypad, the show starts too.
        for (int i = 0; i < 6; i++) Keys(KeyCode.KeypadMinus);
        Assert.Equal("any time now!!!", timer.timerText.text);
    }

    // ---- developer tools ----

    [Fact]
    public void TheDebugShortcutsCompleteResetAndMoveBetweenLevels()
    {
        Boot();
        Keys(KeyCode.LeftShift, KeyCode.E);
        Keys(KeyCode.LeftControl, KeyCode.Return);
        // The shortcuts stay off until D+F+G+H: Shift+E unlocks nothing, and Ctrl+Return leaves
        // the targets panel at the bottom.
        Assert.False(SaveGame.HasLevelSessionData("Jungle"));     // shortcuts off: nothing unlocked
        Assert.Equal(TargetsPanel.PanelPosition.Bottom, TargetsPanel.instance.currentTargetsPanelPosition);
        Keys(KeyCode.D, KeyCode.F, KeyCode.G, KeyCode.H);
        Assert.True(Sett.ings.enableDebugShortkeys);
        // Shift+E completes the tutorial and unlocks Jungle, and Shift+Period loads the next
        // level.
        Keys(KeyCode.LeftShift, KeyCode.E);
        Assert.True(SaveGame.GetLevelCompleted("JungleTutorial", Findable.Set.One));
        Assert.True(SaveGame.GetLevelUnlocked("Jungle"));
        Keys(KeyCode.LeftShift, KeyCode.Period);
        Wait(1f);
        Assert.Equal("Jungle", ActiveScene);
        // Shift+W logs three targets and unlocks TreetopWalk. Shift+R reloads Jungle with no
        // finds, and Shift+Comma goes back to the tutorial.
        Keys(KeyCode.LeftShift, KeyCode.W);
        Assert.Contains("Log: unlocking amount of targets: 3", log);
        Assert.True(SaveGame.GetLevelUnlocked("TreetopWalk"));
        Keys(KeyCode.LeftShift, KeyCode.R);
        Wait(1f);
        Assert.Equal("Jungle", ActiveScene);
        Assert.Equal(0, SaveGame.GetFindablesFoundCount("Jungle", Findable.Set.One));
        Keys(KeyCode.LeftShift, KeyCode.Comma);
        Wait(1f);
        Assert.Equal("JungleTutorial", ActiveScene);

        // With the shortcuts on, Ctrl+Return moves the targets panel to the left and places the
        // control hints at 600,20.
        Keys(KeyCode.LeftControl, KeyCode.Return);
        Assert.Equal(TargetsPanel.PanelPosition.Left, TargetsPanel.instance.currentTargetsPanelPosition);
        Assert.Equal(new Vector2(600f, 20f), ((RectTransform)Find<InGameControllerInterface>().controlHintsAnimatable.transform).anchoredPosition);
        // Ctrl+H toggles the hidden interface. A second press brings the targets panel back to its
        // shown end within a second.
        Keys(KeyCode.LeftControl, KeyCode.H);
        Assert.True(Sett.ings.hideInterface);
        Wait(1f);
        Assert.False(TargetsPanel.instance.animatablePanel.isAtOne);
        Keys(KeyCode.LeftControl, KeyCode.H);
        Wait(1f);
        Assert.True(TargetsPanel.instance.animatablePanel.isAtOne);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TheTrailerToolsPopCharactersMarkTargetsHideSpritesFlattenSortingAndTakeScreenshots()
    {
        BootTrailer();
        // Collects the trailer scene's root characters: six of them, all inactive at the start.
        Character[] all = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().Select(g => g.GetComponent<Character>()).Where(c => c).ToArray();
        Assert.Equal(6, all.Length);
        Assert.All(all, c => Assert.False(c.gameObject.activeSelf));
        // Keypad1 shows one character, Keypad3 and Keypad2 show all of them after 0.2 s (12
        // frames), and Keypad0 hides them all.
        Keys(KeyCode.Keypad1);
        Assert.Single(all, c => c.gameObject.activeSelf);
        Keys(KeyCode.Keypad3);
        Wait(0.2f);
        Assert.All(all, c => Assert.True(c.gameObject.activeSelf));
        Keys(KeyCode.Keypad0);
        Assert.All(all, c => Assert.False(c.gameObject.activeSelf));
        Keys(KeyCode.Keypad2);
        Wait(0.2f);
        Assert.All(all, c => Assert.True(c.gameObject.activeSelf));

        // Ctrl+T adds three markers, each at the position of the object it follows. Pressed again
        // it removes them, and the check waits a frame because Unity destroys objects at the end
        // of the frame.
        Keys(KeyCode.LeftControl, KeyCode.T);
        GameObject[] markers = UnityEngine.Object.FindObjectsOfType<PositionFollow>().Select(p => p.gameObject).ToArray();
        Assert.Equal(3, markers.Length);
        Assert.All(markers, m => Assert.Equal(m.GetComponent<PositionFollow>().meFollowObject.position, m.transform.position));

        SpriteRenderer musician = all[5].GetComponent<SpriteRenderer>();
        // Ctrl+S flattens sorting, so this sprite's order becomes 0, and a second press restores
        // it to 5.
        Keys(KeyCode.LeftControl, KeyCode.S);
        Assert.Equal(0, musician.sortingOrder);
        Keys(KeyCode.LeftControl, KeyCode.S);
        Assert.Equal(5, musician.sortingOrder);
        Keys(KeyCode.LeftControl, KeyCode.T);
        Program.Frames(1);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PositionFollow>());

        // Ctrl+H hides the sprites, targets included, and Ctrl+J shows them again after 0.2 s.
        Keys(KeyCode.LeftControl, KeyCode.H);
        Assert.False(musician.enabled);
        Assert.False(Findable.targets[0].GetComponent<SpriteRenderer>().enabled);
        Keys(KeyCode.LeftControl, KeyCode.J);
        Wait(0.2f);
        Assert.True(musician.enabled);

        // Alt+Ctrl+S writes exactly one PNG. A PNG stores its width and height as big-endian
        // 4-byte numbers at offsets 16 and 20, after the 8-byte signature and the header chunk's
        // length and type, so these reads give 1920 by 1080.
        Keys(KeyCode.LeftAlt, KeyCode.LeftControl, KeyCode.S);
        string[] shots = Directory.GetFiles(Path.Combine(dataPath, "Screenshots"), "*-Trailer-Band-*.png");
        byte[] png = File.ReadAllBytes(Assert.Single(shots));
        Assert.Equal(1920, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        Assert.Equal(1080, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
        // The version label names a desktop platform with version 1.0, build 0.
        Assert.Matches("^(Linux|Windows|macOS) v1.0 build 0$", Find<VersionNumberUpdater>().label.text);
        Assert.Equal("", Errors);
    }
}
