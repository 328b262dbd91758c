/*
 * Tests how play moves between levels, the level selection menu, the credits and the in-between
 * screen. Each test boots the tutorial and drives it with world clicks, UI clicks, drags and
 * direct LevelManager or SaveGame calls. Save state is often forced through SaveGame and then made
 * to survive a restart through SaveLastLevel. Checks read the active scene, the button state
 * sprites, the playing sounds, the last opened URL and the saved files.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelFlowTests : GameTest
{
    /// <summary>
    /// Clicks every target position from Scenes in turn, with 30 frames after each, then waits 120
    /// frames so the level completion can play out.
    /// </summary>
    static void FindAll()
    {
        Program.Frames(60);
        foreach (Vector3 target in Scenes.TargetPositions) { ClickWorld(target); Program.Frames(30); }
        Program.Frames(120);
    }

    static void ClickUI(Component c)
    {
        Vector2 p = Scenes.ScreenPoint((RectTransform)c.transform);
        Program.Click(p.x, p.y);
    }

    static void ClickButton(string name)
    {
        // If no button has that name, Find returns null and ClickUI fails on it.
        ClickUI(System.Array.Find(Object.FindObjectsOfType<Button>(), b => b.name == name));
    }

    static bool Playing(string clip)
    {
        return System.Array.Exists(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == clip);
    }

    static string Dot(string level)
    {
        LevelSelectionButton b = System.Array.Find(Object.FindObjectsOfType<LevelSelectionButton>(), x => x.name == level);
        // The dot's sprite name carries the level state: LevelLock, LevelAvailable,
        // LevelInProgress or LevelDone.
        return b.dot.sprite.name;
    }

    /// <summary>
    /// Saves a last level and relaunches in memory. The boot then continues to that saved level,
    /// which is why callers can pass the menu or a level.
    /// </summary>
    static void SaveLastLevel(string level)
    {
        SaveGame.SetLastLevel(level);
        SaveGame.SaveAllData();
        Restart();
        Boot();
        Program.Frames(60);
    }

    [Fact]
    public void TheNextLevelButtonLoadsTheNextLevelThroughTheFade()
    {
        Boot();
        FindAll();
        ClickUI(LevelProgressPopup.instance.nextLevelButtonLabel.transform.parent);
        Image fade = Object.FindObjectOfType<ScreenFade>().image;
        float whitest = 0f;
        // Samples the fade alpha each frame until the scene changes or 120 frames pass. A
        // destroyed image tests false and counts as 1, so a fade torn down with the old scene
        // still counts as fully white.
        for (int i = 0; i < 120 && ActiveScene == "JungleTutorial"; i++) { Program.Frames(1); whitest = Mathf.Max(whitest, fade ? fade.color.a : 1f); }
        Assert.Equal(1f, whitest);
        Assert.Equal("Jungle", ActiveScene);
        Program.Frames(60);
        Assert.True(SceneManager.GetSceneByName("Additive-InGame").isLoaded);
        Assert.False(Object.FindObjectOfType<ScreenFade>().image.enabled);
        // The session file records the level now being played.
        Assert.Contains("\"lastLevelName\":\"Jungle\"", ReadData("sessions.data"));
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TheMenuShowsSavedStatesOpensUnlockedLevelsAndRefusesLockedOnes()
    {
        Boot();
        Program.Frames(60);
        // Finding one target is what makes the tutorial show as in progress.
        ClickWorld(Scenes.TargetPositions[0]);
        SaveLastLevel(LevelManager.menuLevelSelection);
        Assert.Equal(LevelManager.menuLevelSelection, ActiveScene);
        Assert.Equal("LevelInProgress", Dot("JungleTutorial"));
        Assert.Equal("LevelLock", Dot("Jungle"));
        Assert.Equal("LevelAvailable", Dot("FarmTutorial"));

        // A locked level plays the Error sound and the menu stays.
        ClickButton("Jungle");
        Assert.True(Playing("Error"));
        Program.Frames(60);
        Assert.Equal(LevelManager.menuLevelSelection, ActiveScene);
        ClickButton("JungleTutorial");
        Program.Frames(60);
        Assert.Equal("JungleTutorial", ActiveScene);
        Assert.True(SceneManager.GetSceneByName("Additive-InGame").isLoaded);

        // A drag between the buttons scrolls. The Quit button ends the program as the host ends it;
        // the menu then stores the version played.
        LevelManager.LoadMenu();
        Program.Frames(60);
        ScrollViewSnappable scroller = Object.FindObjectOfType<LevelSelectionInterface>().scroller;
        string centred = scroller.GetRectClosestToCenter().name;
        // This drags 800 pixels left. The names are joined in the assertion so that a failure
        // shows both the start and the end of the scroll.
        Program.Drag(1550f, 700f, 750f, 700f);
        Program.Frames(60);
        Assert.Equal(centred + ">DryLands", centred + ">" + scroller.GetRectClosestToCenter().name);
        PlayerPrefs2.SetString("LastPlayedVersion", "0.5");
        ClickButton("Quit");
        // Once Quit is clicked, Run returns false for a further command. Program.Quit then ends
        // the program, and that is when the menu overwrites "0.5" with the current version.
        Assert.False(Program.Run("wait 1"));
        Program.Quit();
        Assert.Equal(Application.version, PlayerPrefs2.GetString("LastPlayedVersion", ""));
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TheCreditsShuffleThePeopleAndATapShowsANameAndRole()
    {
        Boot();
        LevelManager.LoadCredits();
        Program.Frames(60);
        Assert.Equal(LevelManager.menuCredits, ActiveScene);
        TriggerCredits[] people = Object.FindObjectsOfType<TriggerCredits>();
        Assert.Equal(Scenes.CreditPositions.Length, people.Length);
        // Each credit spot holds exactly one person, whatever order the shuffle gave.
        foreach (Vector3 spot in Scenes.CreditPositions) Assert.Single(people, p => p.transform.position == spot);

        ClickWorld(Scenes.CreditPositions[0]);
        Program.Frames(30);
        TriggerCredits tapped = System.Array.Find(people, p => p.transform.position == Scenes.CreditPositions[0]);
        CreditsCircle circle = Object.FindObjectOfType<CreditsCircle>();
        Assert.Same(circle, tapped.circle);
        Assert.Equal(tapped.name, circle.targetName.text);
        // The role text comes from the term "Interface/" plus the tapped person's credits type.
        Assert.Equal("Interface/" + tapped.creditsType, circle.targetRole.mTerm);
        Assert.NotEqual("", circle.targetRole.GetComponent<Text>().text);
        Assert.EndsWith("(Clone)", circle.characterLocator.GetChild(0).name);
        // After 300 frames the circle has removed itself.
        Program.Frames(300);
        Assert.Null(Object.FindObjectOfType<CreditsCircle>());

        ClickButton("Back");
        Program.Frames(60);
        Assert.Equal(LevelManager.menuLevelSelection, ActiveScene);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void LevelButtonsAreLockedUnlockedOrRepairedByTheirNeighbours()
    {
        Boot();
        SaveGame.SetLevelEnoughFound("JungleTutorial", true, Findable.Set.One);     // Jungle: unlocked by this
        SaveGame.AddLevelSessionData("Desert");
        SaveGame.SetLevelUnlocked("Desert", true);                                  // Farm: unlocked by the next
        // With every target found, City shows as done.
        SaveGame.ForceAllFoundInLevel("City");
        SaveLastLevel(LevelManager.menuLevelSelection);

        Assert.Equal("LevelAvailable", Dot("Jungle"));
        // Jungle was never marked unlocked, but the level before it has enough found. The menu
        // unlocks it, logs the repair and saves the flag.
        Assert.Contains("Found a level that should be unlocked:Jungle", string.Join("\n", log));
        Assert.True(SaveGame.GetLevelUnlocked("Jungle"));
        Assert.Equal("LevelAvailable", Dot("Farm"));
        Assert.Equal("LevelDone", Dot("City"));
        // Each theme holds indices into levelSequence: the first level of the theme is open and
        // the second is locked.
        foreach (int[] theme in new[] { LevelManager.themeSnow, LevelManager.themeBand, LevelManager.themeFactory })
        {
            Assert.Equal("LevelAvailable", Dot(LevelManager.levelSequence[theme[0]]));
            Assert.Equal("LevelLock", Dot(LevelManager.levelSequence[theme[1]]));
        }

        // A future area offers the subscription once, then is locked like any other.
        Application.lastOpenedURL = null;
        // The first click opens the subscription page; the second is refused like any locked
        // level.
        ClickButton("FutureArea");
        Assert.Equal("https://game.example/subscribe", Application.lastOpenedURL);
        ClickButton("FutureArea");
        Assert.True(Playing("Error"));
        ClickButton("SnowTutorial");
        Program.Frames(60);
        Assert.Equal("SnowTutorial", ActiveScene);
    }

    [Fact]
    public void TheMenuFollowsTheScreenBetweenLandscapeAndPortrait()
    {
        Boot();
        LevelManager.LoadMenu();
        Program.Frames(60);
        Transform camping = System.Array.Find(Object.FindObjectsOfType<LevelSelectionButton>(), b => b.name == "Camping").transform;
        // The finally restores the landscape size even if an assertion fails, so later tests start
        // from 1920 by 1080.
        try
        {
            UnityEngine.Screen.SetSize(1080, 1920);
            Program.Frames(2);
            Assert.False(ApplicationManager.isLandscape);
            Assert.False(LevelSelectionInterface.instance.scroller.scrollHorizontally);
            Assert.NotNull(LevelSelectionInterface.instance.scroller.content.GetComponent<VerticalLayoutGroup>());
            // In portrait, Camping moves under SecondRow and the scroller turns vertical; in
            // landscape it returns under Forest.
            Assert.Equal("SecondRow", camping.parent.name);
        }
        finally { UnityEngine.Screen.SetSize(1920, 1080); }
        Program.Frames(2);
        Assert.True(ApplicationManager.isLandscape);
        Assert.True(LevelSelectionInterface.instance.scroller.scrollHorizontally);
        Assert.Equal("Forest", camping.parent.name);
    }

    [Fact]
    public void TheRatePromptShowsOnAndroidAfterCampingOncePerVersion()
    {
        Boot();
        SaveGame.ForceAllFoundUntilLevel("Camping");
        LevelManager.LoadLevel("Camping");
        Program.Frames(60);
        LevelManager.LoadNextLevel();
        Program.Frames(60);
        // On desktop, leaving Camping goes straight on, with no prompt.
        Assert.Equal("FarmTutorial", ActiveScene);          // not on desktop

        RuntimePlatform platform = Application.platform;
        try
        {
            Application.platform = RuntimePlatform.Android;
            // Each case gives the stored rated version, the app version and the expected result.
            // Going from 1.0 to 1.0.4 or from 1.1 to 1.1.2 shows no prompt, while going from 1.0
            // to 1.1 shows it and stores 1.1.
            foreach (string[] versions in new[] { new[] { "1.0", "1.0.4", "" }, new[] { "1.0", "1.1", "Rate" }, new[] { "1.1", "1.1.2", "" } })
            {
                PlayerPrefs2.SetString("RatedGame", versions[0]);
                Application.version = versions[1];
                LevelManager.LoadLevel("Camping");
                Program.Frames(60);
                LevelManager.LoadNextLevel();
                Program.Frames(60);
                if (versions[2] == "") { Assert.Equal("FarmTutorial", ActiveScene); continue; }
                Assert.Equal(LevelManager.menuInBetween, ActiveScene);
                Assert.Equal("1.1", PlayerPrefs2.GetString("RatedGame", ""));
                ClickButton("Rate");
                Assert.Equal("market://details?id=" + Application.identifier, Application.lastOpenedURL);
                Program.Frames(60);
                Assert.Equal("FarmTutorial", ActiveScene);
            }
        }
        finally { Application.platform = platform; Application.version = "1.0"; }
        Assert.Equal("", Errors);
    }

    [Fact]
    public void CompletingTheSetLeadsThroughTheInBetweenScreenToTheCreditsAndKeepsTheMenuAsLastLevel()
    {
        // All levels up to Factory are found, so the boot lands in FactoryPuzzle, the last level
        // of the set.
        SaveGame.ForceAllFoundUntilLevel("Factory");
        SaveLastLevel("FactoryPuzzle");
        FindAll();
        // Even while playing, the saved last level is already the menu, because the set is
        // complete.
        Assert.Contains("\"lastLevelName\":\"Menu-LevelSelection\"", ReadData("sessions.data"));
        ClickUI(LevelProgressPopup.instance.nextLevelButtonLabel.transform.parent);
        Program.Frames(120);
        Assert.Equal(LevelManager.menuInBetween, ActiveScene);

        ClickButton("Signup");
        ClickButton("Subscribe");
        Assert.Equal("https://studio.example/subscribe", Application.lastOpenedURL);
        ClickButton("Feedback");
        Assert.StartsWith("mailto:feedback@studio.example", Application.lastOpenedURL);
        // The mail body is URL-encoded and carries the app version and the current language.
        Assert.Contains("Version%3A%201.0%0ALanguage%3A%20English", Application.lastOpenedURL);
        ClickButton("Continue");
        Program.Frames(60);
        Assert.Equal(LevelManager.menuCredits, ActiveScene);

        // Once the set is complete, loading a level keeps the menu as the place to start again.
        LevelManager.LoadLevel("Jungle");
        Program.Frames(60);
        SaveGame.SaveAllData();
        Restart();
        Boot();
        // With the set complete, the relaunch starts at the menu rather than in Jungle.
        Assert.Equal(LevelManager.menuLevelSelection, ActiveScene);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void AChallengeFinishesOnceAndTheLastLevelLeadsToTheMenu()
    {
        Boot();
        LoadLevelHelper helper = new GameObject("Helper").AddComponent<LoadLevelHelper>();
        // Finishing the challenge marks it completed and unlocks the next level.
        helper.FinishChallenge();
        Assert.True(SaveGame.GetLevelChallengeCompleted("JungleTutorial"));
        Assert.True(SaveGame.GetLevelUnlocked("Jungle"));
        Program.Frames(60);
        LevelProgressPopup.instance.Close();
        Program.Frames(60);
        // A second finish does not open the progress popup again.
        helper.FinishChallenge();
        Program.Frames(60);
        Assert.False(LevelProgressPopup.instance.panel.gameObject.activeSelf);

        helper.LoadNextLevel();
        Program.Frames(60);
        Assert.Equal("Jungle", ActiveScene);
        SaveGame.ForceAllFoundUntilLevel("Factory");
        LevelManager.LoadLevel("FactoryPuzzle");
        Program.Frames(60);
        // A new helper is needed because the previous one belonged to the unloaded scene. Going
        // next from the set's last level leads to the menu.
        new GameObject("Helper").AddComponent<LoadLevelHelper>().LoadNextLevel();
        Program.Frames(60);
        Assert.Equal(LevelManager.menuLevelSelection, ActiveScene);
    }
}
